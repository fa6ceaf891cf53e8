/*
 * Lock, which is 0 and the default, or Unlock as 1.
 */
namespace Gravity.Farm
{
    public enum UnlockState
    {
        Lock = 0,
        Unlock = 1,
    }
}
