/*
 * On first use of Instance, builds a table from names to converters by scanning the types of each
 * loaded assembly through reflection and creating one instance of each suitable converter.
 * GetValueConverter is then a plain dictionary lookup. Only the assemblies loaded at that moment
 * are scanned.
 */
using System;
using System.Collections.Generic;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Finds value converters by name: every IValueConverter class with a parameterless constructor
    /// in the loaded assemblies, created once.
    /// </summary>
    public class ValueConverterProvider
    {
        public static ValueConverterProvider Instance { get { return Nested.instance; } }

        private readonly Dictionary<string, IValueConverter> converters = new Dictionary<string, IValueConverter>();

        private ValueConverterProvider()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    // When some types fail to load, the ones that did load are still used; the
                    // failed ones show up as null entries and are skipped below.
                    types = e.Types;
                }
                foreach (var type in types)
                {
                    // Abstract types, interfaces among them, and classes without a public
                    // parameterless constructor are passed over, because Activator could not
                    // create them.
                    if (type == null || type.IsAbstract || !typeof(IValueConverter).IsAssignableFrom(type) ||
                        type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        continue;
                    }
                    var converter = (IValueConverter)Activator.CreateInstance(type);
                    // When two converters share a Name, the one found later replaces the earlier
                    // one.
                    converters[converter.Name] = converter;
                }
            }
        }

        /// <summary>
        /// The converter of that name, or null.
        /// </summary>
        public IValueConverter GetValueConverter(string name)
        {
            IValueConverter converter;
            // A null name is looked up as the empty string, so TryGetValue does not throw.
            converters.TryGetValue(name ?? string.Empty, out converter);
            return converter;
        }

        private class Nested
        {
            static Nested() { }

            /// <summary>
            /// The static constructor delays the assembly scan until Instance is first read.
            /// </summary>
            internal static readonly ValueConverterProvider instance = new ValueConverterProvider();
        }
    }
}
