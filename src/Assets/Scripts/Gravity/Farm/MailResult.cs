/*
 * Mail request outcomes; Success, as 0, is the only named value.
 */
namespace Gravity.Farm
{
    public enum MailResult
    {
        Success = 0,
    }
}
