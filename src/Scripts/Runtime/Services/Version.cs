namespace Gravity.Farm
{
    /// <summary>
    /// Save version document.
    /// </summary>
    public class Version
    {
        public string saveVersion;
    }
}
