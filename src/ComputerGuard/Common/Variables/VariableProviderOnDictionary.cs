/*
 * Answers lookups from its own copy of a name-to-value dictionary.
 */
using System.Collections.Generic;

namespace ComputerGuard.Common.Variables
{
    public class VariableProviderOnDictionary : IVariableProvider
    {
        private Dictionary<string, object> globals;

        public VariableProviderOnDictionary(Dictionary<string, object> vars)
        {
            // Because of the copy, later changes to the caller's dictionary are not seen. The copy
            // uses the default case-sensitive comparer, whatever comparer the source had.
            globals = new Dictionary<string, object>(vars);
        }

        public VariablePair FindVariable(string name)
        {
            object value;
            if (!globals.TryGetValue(name, out value))
            {
                // A missing key returns null so a chain can move on; a key that is present with a
                // null value returns a pair whose Value is null.
                return null;
            }
            return new VariablePair() { Name = name, Value = value };
        }
    }
}
