namespace Gravity.Farm
{
    /// <summary>
    /// An objective reached in stages; OnCurrentComplete runs when a stage is reached.
    /// </summary>
    public interface ILevelObjective : IObjective
    {
        bool CurrentLevelCompleted { get; }
        void OnCurrentComplete();
    }
}
