/*
 * Kinds of species; None, as 0, is what DoubleMessageViewModel sends for a gain type it does not
 * map.
 */
namespace Gravity.Farm
{
    public enum SpeciesType
    {
        None = 0,
        Lobster = 1,
        MangoTree = 2,
        BananaTree = 3,
        CoconutTree = 4,
    }
}
