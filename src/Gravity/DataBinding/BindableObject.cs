using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Plain model that tells its bindings when a property changes.
    /// </summary>
    [Serializable]
    public class BindableObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// Stores the value and notifies when it differs from the field; returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }

        /// <summary>
        /// An empty property name tells the bindings that every property may have changed.
        /// </summary>
        protected void NotifyAllPropertiesChanged()
        {
            NotifyPropertyChanged(string.Empty);
        }
    }
}
