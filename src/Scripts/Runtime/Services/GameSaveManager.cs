namespace Gravity.Farm
{
    /// <summary>
    /// Upgrades save documents written by an older save version to the current one.
    /// </summary>
    public class GameSaveManager
    {
        /// <summary>
        /// 1.0.0 is the first save version, so no older layout can be converted: a save that claims
        /// one is refused and the caller starts a new save.
        /// </summary>
        public bool UpdateSave(string fromVersion)
        {
            return false;
        }
    }
}
