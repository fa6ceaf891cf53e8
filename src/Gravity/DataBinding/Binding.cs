/*
 * Resolves a dotted member path against a source by reflection and copies the value at its end,
 * converted to the target property's type, into that property. Each walk subscribes to every
 * INotifyPropertyChanged object it passes. A notice from one of them about the member read from
 * it, or about all members, starts a new walk, so replacing an object part way along the path
 * rebinds the rest. Bind and Unbind start and end this, and errors from reading or converting are
 * logged while the target keeps its value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Gravity.DataBinding
{
    /// <summary>
    /// One-way binding: reads the dotted path from the source and writes the value to the target's
    /// property, again whenever an object along the path reports a change of the member read.
    /// </summary>
    public class Binding : IBinding
    {
        /// <summary>
        /// Public and non-public instance members are both found, for the target property and for
        /// every path step.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly string[] path;
        private readonly object target;
        private readonly PropertyInfo targetProperty;
        /// <summary>
        /// Holds the object read at each step, in step order, so observed[i] is the object that
        /// path[i] is read from.
        /// </summary>
        private readonly List<INotifyPropertyChanged> observed = new List<INotifyPropertyChanged>();
        private object source;

        public bool IsBound { get { return source != null; } }

        public Binding(string path, object target, string targetProperty)
        {
            // For example, "Player.Gold" becomes two steps: Player is read from the source, then
            // Gold is read from that player.
            this.path = path.Split('.');
            this.target = target;
            this.targetProperty = target.GetType().GetProperty(targetProperty, MemberFlags);
            if (this.targetProperty == null)
            {
                // A wrong target property name fails at construction, not at the first refresh.
                throw new ArgumentException("No property " + targetProperty + " on " + target.GetType().Name);
            }
        }

        public void Bind(object source)
        {
            // Unbinding first removes the listeners left from an earlier source before the new
            // walk.
            Unbind();
            this.source = source;
            SafeRefresh();
        }

        public void Unbind()
        {
            Detach();
            source = null;
        }

        private void OnPropertyChanged(object sender, string propertyName)
        {
            int index = observed.IndexOf(sender as INotifyPropertyChanged);
            // IndexOf gives the step at which the sender sits; a sender not on the current path
            // gives -1 and is ignored. With path Player.Gold, a notice from the source about
            // Player (index 0) or from the player about Gold (index 1) refreshes, but a notice
            // from the player about Name does not.
            if (index >= 0 && (string.IsNullOrEmpty(propertyName) || propertyName == path[index]))
            {
                SafeRefresh();
            }
        }

        private void Detach()
        {
            foreach (var notify in observed)
            {
                if (notify != null)
                {
                    notify.PropertyChanged -= OnPropertyChanged;
                }
            }
            observed.Clear();
        }

        /// <summary>
        /// Walks the path again, listening to each object on it, and pushes the value when the whole
        /// path resolves.
        /// </summary>
        private void Refresh()
        {
            // The old subscriptions are dropped first, so each object is listened to once per
            // walk.
            Detach();
            object current = source;
            for (int i = 0; i < path.Length; i++)
            {
                if (current == null)
                {
                    // A null part way along stops the walk and leaves the target unchanged; the
                    // objects already passed stay observed, so filling in the missing link later
                    // starts a new walk.
                    return;
                }
                var notify = current as INotifyPropertyChanged;
                if (notify != null)
                {
                    notify.PropertyChanged += OnPropertyChanged;
                }
                // Added even when null, so list positions stay aligned with path steps.
                observed.Add(notify);
                if (!TryGetMember(current, path[i], out current))
                {
                    // An unknown member name also stops the walk without writing to the target.
                    return;
                }
            }
            targetProperty.SetValue(target, ConvertTo(current, targetProperty.PropertyType));
        }

        /// <summary>
        /// A source that cannot give its value yet (a getter that fails) or a value of the wrong kind
        /// is reported, and the target keeps its value.
        /// </summary>
        private void SafeRefresh()
        {
            try
            {
                Refresh();
            }
            catch (Exception e) when (e is TargetInvocationException || e is InvalidCastException ||
                                      e is FormatException || e is OverflowException)
            {
                // InnerException shows the getter's own error, which reflection wraps in
                // TargetInvocationException.
                Debug.LogWarning(string.Format("Binding {0} -> {1}: {2}", string.Join(".", path), targetProperty.Name,
                    (e.InnerException ?? e).Message));
            }
        }

        private static bool TryGetMember(object obj, string name, out object value)
        {
            var type = obj.GetType();
            var property = type.GetProperty(name, MemberFlags);
            // Indexed properties are skipped, and a field of that name is tried next.
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(obj);
                return true;
            }
            var field = type.GetField(name, MemberFlags);
            if (field != null)
            {
                value = field.GetValue(obj);
                return true;
            }
            value = null;
            return false;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                // Null becomes the default of a value type, such as 0 for int, because a
                // value-type property cannot hold null.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // Enums go through Int64, so an int 2 or the string "2" becomes the enum value 2.
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(string))
            {
                // Any value is shown as text through its own ToString.
                return value.ToString();
            }
            // Other conversions, such as the double 3.0 to the int 3, use the invariant culture;
            // when they fail, they throw the exceptions that SafeRefresh catches.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
