/*
 * Owns a list of bindings and binds each one to the current source. Setting Source rebinds every
 * binding to the new object, or unbinds them all when it becomes null, and a binding added later
 * is bound at once if a source exists. With a sourceName, Start registers the context with
 * BindingManager, which then sets Source as sources of that name are added or removed. OnDestroy
 * unregisters the context and unbinds everything.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Holds the source that the bindings below it read. The source is either set by code or, when
    /// sourceName is given, taken from the BindingManager source of that name while it exists.
    /// </summary>
    public class DataContext : MonoBehaviour, IDataContext
    {
        public string sourceName;

        private object source;
        private readonly List<IBinding> bindingList = new List<IBinding>();

        public object Source
        {
            get { return source; }
            set
            {
                // Setting the same object again returns early, so the bindings do not walk their
                // paths again.
                if (ReferenceEquals(source, value))
                {
                    return;
                }
                source = value;
                // Loops over a copy, so bindings may be added or removed while the loop runs.
                foreach (var binding in bindingList.ToArray())
                {
                    if (source == null)
                    {
                        binding.Unbind();
                    }
                    else
                    {
                        binding.Bind(source);
                    }
                }
            }
        }

        public bool IsBound { get { return source != null; } }

        /// <summary>
        /// The live list is returned; adding to it directly does not bind anything, but AddBinding
        /// does.
        /// </summary>
        public List<IBinding> BindingList { get { return bindingList; } }

        public void AddBinding(IBinding binding)
        {
            if (binding == null)
            {
                return;
            }
            // Duplicates are not checked, so the same binding added twice is listed twice and
            // bound twice.
            bindingList.Add(binding);
            if (source != null)
            {
                binding.Bind(source);
            }
        }

        public void AddBinding(IEnumerable<IBinding> bindings)
        {
            if (bindings == null)
            {
                return;
            }
            foreach (var binding in new List<IBinding>(bindings))
            {
                AddBinding(binding);
            }
        }

        public void RemoveBinding(IBinding binding)
        {
            if (binding == null)
            {
                return;
            }
            // Unbinding before removal stops the binding from listening to the source's objects.
            binding.Unbind();
            bindingList.Remove(binding);
        }

        public void RemoveBinding(IEnumerable<IBinding> bindings)
        {
            if (bindings == null)
            {
                return;
            }
            // Copying the sequence first lets a caller pass BindingList itself, which
            // RemoveBinding shrinks during the loop.
            foreach (var binding in new List<IBinding>(bindings))
            {
                RemoveBinding(binding);
            }
        }

        void Start()
        {
            // Without a sourceName, the context only takes a source that code sets.
            if (!string.IsNullOrEmpty(sourceName))
            {
                BindingManager.Instance.AddContext(this);
            }
        }

        void OnDestroy()
        {
            BindingManager.Instance.RemoveContext(this);
            // Clearing Source unbinds every binding and removes their subscriptions on the
            // source's objects.
            Source = null;
        }
    }
}
