/*
 * Declares no named values yet; a field of this type defaults to 0.
 */
namespace Gravity.Farm
{
    public enum SystemEventType
    {
    }
}
