/*
 * Forwards each lookup to a caller-supplied function and returns whatever pair, or null, that
 * function gives.
 */
using System;

namespace ComputerGuard.Common.Variables
{
    public class VariableProviderOnDelegate : IVariableProvider
    {
        private Func<string, VariablePair> funcFindGlobal;
        private Func<VariablePair[]> funcGetAll;

        public VariableProviderOnDelegate(Func<string, VariablePair> funcFindGlobal, Func<VariablePair[]> funcGetAll)
        {
            this.funcFindGlobal = funcFindGlobal;
            this.funcGetAll = funcGetAll;
        }

        public VariablePair FindVariable(string globalName)
        {
            return funcFindGlobal(globalName);
        }
    }
}
