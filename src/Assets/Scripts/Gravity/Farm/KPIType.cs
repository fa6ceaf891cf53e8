/*
 * Kinds of KPI counter; WatchVideoAdAmount, as 0, is the only one and the default.
 */
namespace Gravity.Farm
{
    public enum KPIType
    {
        WatchVideoAdAmount = 0,
    }
}
