using System;

namespace Gravity.Farm
{
    /// <summary>
    /// Rail (0) is the rail slot; every decoration spot has its own bit, so a farm's DecorateFlag
    /// holds all the spots it has decorated.
    /// </summary>
    [Flags]
    public enum SkinPosition
    {
        Rail = 0,
        Spot1 = 1,
        Spot2 = 2,
    }
}
