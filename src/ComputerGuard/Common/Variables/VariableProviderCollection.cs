/*
 * Chains several providers and answers a lookup from the first one, in order of addition, that
 * returns a non-null pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;

namespace ComputerGuard.Common.Variables
{
    public class VariableProviderCollection : IVariableProvider
    {
        private List<IVariableProvider> providers;
        /// <summary>
        /// Each thread has its own stack of the names it is currently looking up, so concurrent
        /// lookups do not see each other's entries.
        /// </summary>
        private ThreadLocal<ConcurrentStack<string>> runningQueries;

        public VariableProviderCollection()
        {
            providers = new List<IVariableProvider>();
            runningQueries = new ThreadLocal<ConcurrentStack<string>>(() => new ConcurrentStack<string>());
        }

        public void Add(IVariableProvider source)
        {
            providers.Add(source);
        }

        public void Remove(IVariableProvider source)
        {
            providers.Remove(source);
        }

        public VariablePair FindVariable(string name)
        {
            string top;
            // Only the innermost name is compared, so a provider that asks this collection for the
            // very name it is resolving gets null.
            if (runningQueries.Value.TryPeek(out top) && top == name)
            {
                // pervent recursive evaluations
                return null;
            }

            runningQueries.Value.Push(name);
            try
            {
                // The loop runs over a copy, so a provider that adds or removes providers during
                // the lookup does not break it.
                var vps = providers.ToArray();
                foreach (var vp in vps)
                {
                    var var = vp.FindVariable(name);
                    if (var != null)
                    {
                        return var;
                    }
                }
                return null;
            }
            finally
            {
                // The finally block pops the name even when a provider throws, which keeps the
                // stack balanced.
                runningQueries.Value.TryPop(out top);
            }
        }
    }
}
