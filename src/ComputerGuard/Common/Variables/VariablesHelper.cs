/*
 * Typed and untyped readers over any IVariableProvider, plus a provider that is always empty. The
 * typed path looks up Variable<T>.Name, converts the value with Convert.ChangeType, and falls back
 * to the variable's default when the name is missing. The named helpers either throw on a missing
 * name or return a caller-supplied default. A variable that is found with a null value is
 * converted, not treated as missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ComputerGuard.Common.Variables
{
    public class VariableProviderEmpty : IVariableProvider
    {
        public VariablePair FindVariable(string name)
        {
            // Always answers null, so every lookup through it falls to defaults or to the
            // missing-name errors.
            return null;
        }
    }

    public static class VariableProviderExtensions
    {
        /// <summary>
        /// Behaves like the IVariableProvider overload; it is chosen when the receiver is typed as
        /// VariablesScope and searches through the scope chain.
        /// </summary>
        public static T GetVariable<T>(this VariablesScope vars, Variable<T> name)
        {
            var var = vars.FindVariable(name.Name);
            return ConvertVariable(var, name);
        }

        public static T GetVariable<T>(this IVariableProvider vars, Variable<T> name)
        {
            var var = vars.FindVariable(name.Name);
            return ConvertVariable(var, name);
        }

        public static T ConvertVariable<T>(VariablePair var, Variable<T> name)
        {
            // For a missing variable, a declared default is returned even when it is null or 0;
            // without a declared default the call throws.
            if (var == null)
            {
                if (!name.HasDefaultValue)
                {
                    throw new Exception("No default value exists for variable: " + name.Name);
                }
                return name.DefaultValue;
            }

            var t = typeof(T);
            // For Nullable<U>, a null value becomes null and anything else is converted to U;
            // Variable<int?> with Value "5" gives 5.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                if (var.Value == null)
                {
                    return default(T);
                }

                var tt = t.GetGenericArguments()[0];
                return (T)Convert.ChangeType(var.Value, tt);
            }

            // For other targets, "true" converts to true for bool and "12" to 12 for int. A null
            // value throws InvalidCastException for value types and yields null for reference
            // types.
            return (T)Convert.ChangeType(var.Value, typeof(T));
        }

        public static bool GetBoolean(this IVariableProvider vars, string name)
        {
            var var = vars.FindVariable(name);
            if (var == null)
            {
                throw new Exception("Variable: " + name + " was not found");
            }
            // Convert.ToBoolean accepts "True" or "false" text in any case, and numbers (nonzero
            // is true); a null value gives false.
            return Convert.ToBoolean(var.Value);
        }

        public static int GetInt32(this IVariableProvider vars, string name)
        {
            var var = vars.FindVariable(name);
            if (var == null)
            {
                throw new Exception("Variable: " + name + " was not found");
            }
            // A string value must parse as an int, so "abc" throws FormatException; a null value
            // gives 0.
            return Convert.ToInt32(var.Value);
        }

        public static string GetString(this IVariableProvider vars, string name)
        {
            var var = vars.FindVariable(name);
            if (var == null)
            {
                throw new Exception("Variable: " + name + " was not found");
            }
            return Convert.ToString(var.Value);
        }

        public static string GetStringOrDefault(this IVariableProvider vars, string name, string defValue)
        {
            // Only a missing name uses defValue. A present null value becomes "" in this method, 0
            // in GetInt32OrDefault and false in GetBooleanOrDefault.
            var var = vars.FindVariable(name);
            if (var != null)
            {
                return Convert.ToString(var.Value);
            }

            return defValue;
        }

        public static int GetInt32OrDefault(this IVariableProvider vars, string name, int defValue)
        {
            var var = vars.FindVariable(name);
            if (var != null)
            {
                return Convert.ToInt32(var.Value);
            }

            return defValue;
        }

        public static bool GetBooleanOrDefault(this IVariableProvider vars, string name, bool defValue)
        {
            var var = vars.FindVariable(name);
            if (var != null)
            {
                return Convert.ToBoolean(var.Value);
            }

            return defValue;
        }

        public static VariablePair GetVariable(this IVariableProvider globals, string name)
        {
            // Returns the raw pair and throws when the name is missing, unlike FindVariable, which
            // returns null.
            var var = globals.FindVariable(name);
            if (var == null)
            {
                throw new Exception("Global with name: " + name + " was not found");
            }
            return var;
        }

        public static string[] GetStringList(this IVariableProvider globals, string name)
        {
            var var = globals.FindVariable(name);
            if (var == null)
            {
                throw new Exception("Global: " + name + " was not found");
            }

            // The value must already be a string, or the cast throws InvalidCastException; null or
            // "" gives an empty array.
            string value = (string)var.Value;
            if (string.IsNullOrEmpty(value))
            {
                return new string[] { };
            }

            // " a, b ,c" gives ["a", "b", "c"]. Empty entries are kept, so "a,,b" gives ["a", "",
            // "b"].
            string[] items = value.Split(',');
            List<string> list = new List<string>();
            foreach (var item in items)
            {
                list.Add(item.Trim());
            }
            return list.ToArray();
        }

        public static VariablePair[] FromDictionary(Dictionary<string, string> globals)
        {
            List<VariablePair> vars = new List<VariablePair>();
            // Copies the pairs in the dictionary's enumeration order, and the values stay strings.
            foreach (var pair in globals)
            {
                vars.Add(new VariablePair() { Name = pair.Key, Value = pair.Value });
            }
            return vars.ToArray();
        }
    }
}
