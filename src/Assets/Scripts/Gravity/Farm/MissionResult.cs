/*
 * Mission request outcomes; Success, as 0, is the only named value.
 */
namespace Gravity.Farm
{
    public enum MissionResult
    {
        Success = 0,
    }
}
