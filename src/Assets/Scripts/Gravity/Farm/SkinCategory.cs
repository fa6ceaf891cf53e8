/*
 * Skin kinds: Decorate, which is 0 and the default, or Rail as 1.
 */
namespace Gravity.Farm
{
    public enum SkinCategory
    {
        Decorate = 0,
        Rail = 1,
    }
}
