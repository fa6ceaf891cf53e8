/*
 * A single registry that matches named sources to data contexts by name. Sources and contexts may
 * arrive in either order: AddSource pushes a source to the contexts already registered, and
 * AddContext pulls a source already registered. RemoveSource detaches an object from every name it
 * is stored under and from every context that holds it.
 */
using System.Collections.Generic;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Keeps the named binding sources (view models) and hands each to the data contexts that ask
    /// for it by name, for as long as it is registered.
    /// </summary>
    public class BindingManager
    {
        public static BindingManager Instance { get { return Nested.instance; } }

        private readonly Dictionary<string, object> sources = new Dictionary<string, object>();
        private readonly List<DataContext> contexts = new List<DataContext>();

        public void AddSource(object source, string name)
        {
            // Assigning through the indexer replaces an earlier source of the same name, and the
            // matching contexts switch to the new one.
            sources[name] = source;
            // Loops over a copy, so the context list may change while sources are handed out.
            foreach (var context in contexts.ToArray())
            {
                if (context.sourceName == name)
                {
                    context.Source = source;
                }
            }
        }

        public void RemoveSource(object source)
        {
            // The names are collected first because a Dictionary cannot change while it is being
            // enumerated; one object may be stored under several names.
            var names = new List<string>();
            foreach (var pair in sources)
            {
                if (ReferenceEquals(pair.Value, source))
                {
                    names.Add(pair.Key);
                }
            }
            foreach (var name in names)
            {
                sources.Remove(name);
            }
            foreach (var context in contexts.ToArray())
            {
                // Only contexts holding this very object are cleared; a context whose source was
                // set by code to another object keeps it.
                if (ReferenceEquals(context.Source, source))
                {
                    context.Source = null;
                }
            }
        }

        internal void AddContext(DataContext context)
        {
            contexts.Add(context);
            object source;
            // A context whose name has no source yet keeps its current source until AddSource
            // supplies one.
            if (sources.TryGetValue(context.sourceName, out source))
            {
                context.Source = source;
            }
        }

        internal void RemoveContext(DataContext context)
        {
            contexts.Remove(context);
        }

        private class Nested
        {
            static Nested() { }

            internal static readonly BindingManager instance = new BindingManager();
        }
    }
}
