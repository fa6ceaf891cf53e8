/*
 * Comparisons a counter can be tested with; the boot scene's tutorial and guide steps all use
 * Always.
 */
namespace Gravity.Farm
{
    public enum KPICompleteFunction
    {
        Never = 0,
        Less = 1,
        LessEqual = 2,
        Greater = 3,
        GreaterEqual = 4,
        Equal = 5,
        NotEqual = 6,
        Always = 7,
    }
}
