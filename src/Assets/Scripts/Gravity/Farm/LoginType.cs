/*
 * Ways to log in; DeviceID is the only one and the default.
 */
namespace Gravity.Farm
{
    public enum LoginType
    {
        DeviceID = 0,
    }
}
