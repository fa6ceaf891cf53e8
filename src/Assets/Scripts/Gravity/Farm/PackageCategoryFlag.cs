using System;

namespace Gravity.Farm
{
    /// <summary>
    /// One bit per package category; a player's PackageFlag collects the categories bought.
    /// </summary>
    [Flags]
    public enum PackageCategoryFlag
    {
        ExemptAD = 1,
    }
}
