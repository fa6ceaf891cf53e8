namespace Gravity.Farm
{
    /// <summary>
    /// The saved progress a mission objective reads and writes.
    /// </summary>
    public interface IMissionMessage
    {
        int MissionID { get; set; }
        int CurrentValue { get; set; }
        MissionState State { get; set; }
    }
}
