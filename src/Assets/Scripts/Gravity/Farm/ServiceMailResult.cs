/*
 * Service mail outcomes; Success, as 0, is the only named value.
 */
namespace Gravity.Farm
{
    public enum ServiceMailResult
    {
        Success = 0,
    }
}
