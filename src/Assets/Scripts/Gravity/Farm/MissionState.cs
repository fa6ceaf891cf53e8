/*
 * Mission states from Uncompleted, which is 0 and the default, up to Completed as 3.
 */
namespace Gravity.Farm
{
    public enum MissionState
    {
        Uncompleted = 0,
        Idle = 1,
        Running = 2,
        Completed = 3,
    }
}
