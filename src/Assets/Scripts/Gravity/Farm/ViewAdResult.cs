/*
 * Outcomes of viewing an ad; Success is 0, and each other value has its own number.
 */
namespace Gravity.Farm
{
    public enum ViewAdResult
    {
        Success = 0,
        Failed = 1,
        NotReady = 2,
        NetworkNotReachable = 3,
    }
}
