using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gravity
{
    /// <summary>
    /// Base of the network messages: bit n of dirtyFlags marks slot n as changed since the last
    /// Serialize, which writes only the marked slots and then clears the flags.
    /// </summary>
    public class MarkableObject : IMarkable
    {
        protected int dirtyFlags;

        [JsonIgnore]
        public int DirtyFlags
        {
            get { return dirtyFlags; }
            set { dirtyFlags = value; }
        }

        /// <summary>
        /// Stores value and marks the slot, unless the field already holds an equal value.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, int slot)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            dirtyFlags |= 1 << slot;
        }
    }
}
