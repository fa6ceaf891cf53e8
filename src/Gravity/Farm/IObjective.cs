namespace Gravity.Farm
{
    /// <summary>
    /// An objective ObjectiveManager feeds with KPI events until Completed holds.
    /// </summary>
    public interface IObjective
    {
        object Tag { get; }
        bool Completed { get; }
        void ReceiveEvent(KPIType type, int value);
        void OnComplete();
    }
}
