/*
 * Declares no named values yet, so a KPICategory field only ever defaults to 0.
 */
namespace Gravity.Farm
{
    public enum KPICategory
    {
    }
}
