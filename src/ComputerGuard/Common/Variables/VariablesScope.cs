/*
 * Keeps a stack of variable scopes per thread, linked through prev and ending in one process-wide
 * root built from the container's IVariableProvider. New pushes a scope on the current thread, and
 * Dispose pops it when its reference count reaches zero. FindVariable searches from a scope
 * outward to the root, so inner scopes shadow outer ones. Because Dispose sets the thread slot
 * back to prev, scopes must be disposed in reverse order of creation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ComputerGuard.Common.Variables;
using System.Collections.Concurrent;

namespace ComputerGuard.Common.Variables
{
    public class VariablesScope : IDisposable, IVariableProvider
    {
        /// <summary>
        /// Shared by all threads and created lazily the first time Current is read on a thread that
        /// has no scope of its own.
        /// </summary>
        private static VariablesScope root;
        private static LocalDataStoreSlot slot = Thread.AllocateDataSlot();


        private IVariableProvider source;
        private VariablesScope prev;
        private string name;
        private int refCount;

        private VariablesScope(string name, IVariableProvider source, VariablesScope prev)
        {
            this.name = name;
            this.source = source;
            this.prev = prev;
            refCount = 1;
        }

        public static VariablesScope Current
        {
            get
            {
                var scope = (VariablesScope)Thread.GetData(slot);
                // A thread with no scope of its own gets the root, so Current never returns null.
                if (scope == null)
                {
                    if (root == null)
                    {
                        var vp = DIContainer.Instance.Resolve<IVariableProvider>();
                        root = new VariablesScope("Root", vp, null);
                    }
                    scope = root;
                }
                return scope;
            }
        }

        public static VariablesScope Requires()
        {
            var ctx = Current;
            if (ctx == null)
            {
                throw new Exception("VariablesContext does not exist for current thread");
            }
            // Adds a reference to the current scope, the root included, and the caller must
            // Dispose it once.
            ctx.refCount++;
            return ctx;
        }

        public static VariablesScope New(string name, IVariableProvider source)
        {
            var prev = Current;
            var ctx = new VariablesScope(name, source, prev);
            // The new scope takes prev's place in the thread slot, and prev stays reachable for
            // lookups through the link.
            Thread.SetData(slot, ctx);
            return ctx;
        }

        public static VariablesScope New(string name, Dictionary<string, object> vars)
        {
            var prov = new VariableProviderOnDictionary(vars);
            return New(name, prov);
        }

        public void Dispose()
        {
            if (--refCount == 0)
            {
                // The root is never popped, so disposing it only lowers its count. For a scope
                // pushed directly on the root, prev is the root and the slot falls back to it.
                if (this != root)
                {
                    Thread.SetData(slot, prev);
                }
            }
        }

        public VariablePair FindVariable(string name)
        {
            // Example: an inner scope with X=1 over a root with X=2 and Y=3 gives X=1 and Y=3; a
            // name found nowhere gives null.
            for (var ctx = this; ctx != null; ctx = ctx.prev)
            {
                var g = ctx.source.FindVariable(name);
                if (g != null)
                {
                    return g;
                }
            }
            return null;
        }
    }
}
