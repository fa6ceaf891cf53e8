namespace Gravity.DataBinding
{
    /// <summary>
    /// Shortcuts to the BindingManager's sources.
    /// </summary>
    public static class BindUtility
    {
        public static void AddSource(object source, string name)
        {
            BindingManager.Instance.AddSource(source, name);
        }

        public static void RemoveSource(object source)
        {
            BindingManager.Instance.RemoveSource(source);
        }
    }
}
