/*
 * Actions on a species; BootScene casts them to int as the extraValue of its one-time guides.
 */
namespace Gravity.Farm
{
    public enum SpeciesAction
    {
        ChooseSpecies = 0,
        Water = 1,
        Sunshine = 2,
        Food = 3,
        Invade = 4,
        Claim = 5,
        Detroy = 6,
        Rest = 7,
        Clean = 8,
    }
}
