/*
 * Name and untyped value returned by variable provider lookups.
 */
namespace ComputerGuard.Common.Variables
{
    public class VariablePair
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
