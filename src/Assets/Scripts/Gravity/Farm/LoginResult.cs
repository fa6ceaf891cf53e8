/*
 * Login outcomes: Success as 0, or InvalidLoginToken as 1.
 */
namespace Gravity.Farm
{
    public enum LoginResult
    {
        Success = 0,
        InvalidLoginToken = 1,
    }
}
