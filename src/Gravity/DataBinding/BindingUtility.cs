using UnityEngine;

namespace Gravity.DataBinding
{
    public static class BindingUtility
    {
        /// <summary>
        /// The nearest data context on the transform or its parents, or null.
        /// </summary>
        public static IDataContext FindDataContext(Transform transform)
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var context = current.GetComponent<IDataContext>();
                if (context != null)
                {
                    return context;
                }
            }
            return null;
        }
    }
}
