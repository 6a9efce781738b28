/*
 * Typed descriptor for a named variable: the name to look up, an optional default value and a
 * LocalOnly flag. VariableProviderExtensions.ConvertVariable uses it to turn a found value into T,
 * or to fall back to the default when the name is missing.
 */
namespace ComputerGuard.Common.Variables
{
    public class Variable<T>
    {
        private readonly string name;
        /// <summary>
        /// A separate flag lets a default equal to default(T), such as 0 or null, still count as
        /// present. The name-only constructor leaves the flag false, so a missing variable then
        /// throws.
        /// </summary>
        private readonly bool hasDefValue;
        private readonly T defValue;
        private readonly bool localOnly;

        public Variable(string name)
        {
            this.name = name;
            this.hasDefValue = false;
            this.localOnly = false;
        }

        public Variable(string name, T defValue)
        {
            this.name = name;
            this.hasDefValue = true;
            this.defValue = defValue;
            this.localOnly = false;
        }

        public Variable(string name, T defValue, bool localOnly)
        {
            this.name = name;
            this.hasDefValue = true;
            this.defValue = defValue;
            this.localOnly = localOnly;
        }

        public string Name
        {
            get { return name; }
        }

        public bool HasDefaultValue
        {
            get { return hasDefValue; }
        }

        public T DefaultValue
        {
            get { return defValue; }
        }

        public bool LocalOnly
        {
            get { return localOnly; }
        }
    }
}
