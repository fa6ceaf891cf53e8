using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Component that tells its bindings when a property changes.
    /// </summary>
    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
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
    }
}
