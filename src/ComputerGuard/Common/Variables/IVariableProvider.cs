/*
 * Declares a lookup that returns a variable pair for a name.
 */
namespace ComputerGuard.Common.Variables
{
    public interface IVariableProvider
    {
        VariablePair FindVariable(string name);
    }
}
