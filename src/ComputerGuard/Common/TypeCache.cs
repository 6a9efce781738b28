/*
 * Looks up types by simple name, ignoring case. AddTypes fills it from an assembly, with optional
 * namespace and base-type filters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ComputerGuard.Common
{
    public class TypeCache
    {
        private Dictionary<string, Type> types;

        public TypeCache()
        {
            types = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void AddTypes(Assembly assem, string namespaceName, Type baseType)
        {
            foreach (var t in assem.GetTypes())
            {
                // A null baseType or namespaceName turns that filter off; the namespace match is
                // exact and case-sensitive.
                if (baseType != null && !baseType.IsAssignableFrom(t))
                {
                    continue;
                }
                if (namespaceName != null && t.Namespace != namespaceName)
                {
                    continue;
                }

                // Types that share a simple name overwrite one another, so the last one enumerated
                // wins. FindType returns null for an unknown name.
                types[t.Name] = t;
            }
        }

        public Type FindType(string name)
        {
            Type type = null;
            types.TryGetValue(name, out type);
            return type;
        }
    }
}
