namespace Gravity.Farm
{
    /// <summary>
    /// Counts how often each save document has been written; cloud sync compares them.
    /// </summary>
    public class Metadata
    {
        public int playerDocVersion;
        public int inventoryDocVersion;
        public int stateDocVersion;
        public int versionDocVersion;
    }
}
