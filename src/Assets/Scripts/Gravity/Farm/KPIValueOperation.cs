/*
 * Operations on a KPI value, with Add as 0 and so the default.
 */
namespace Gravity.Farm
{
    public enum KPIValueOperation
    {
        Add = 0,
        Overwrite = 1,
        OverTop = 2,
        EqualOverwrite = 3,
    }
}
