/*
 * Stores one reference-counted instance of T per thread. Requires reuses the thread's context or
 * builds one from the factory; Existing demands that one exists; New demands that none exists;
 * Install creates one without returning it. Each acquiring call adds a reference and each Dispose
 * removes one. The last Dispose clears the thread slot and disposes the instance if it is
 * IDisposable, so every acquisition must be paired with a Dispose.
 */
using System;
using System.Threading;

namespace ComputerGuard.Common
{
    public class ThreadContext<T> : IDisposable where T : class
    {
        private T instance;
        private int refCount;
        /// <summary>
        /// This static field lives in a generic class, so each closed type T gets its own slot and
        /// contexts for different T never collide.
        /// </summary>
        private static LocalDataStoreSlot slot = Thread.AllocateDataSlot();

        internal ThreadContext(T instance)
        {
            // The constructor starts the count at 1 and registers itself, which makes the creating
            // caller the first owner.
            refCount = 1;
            this.instance = instance;
            Thread.SetData(slot, this);
        }

        public T Instance
        {
            get { return instance; }
        }

        public void Dispose()
        {
            // Example: two Requires calls raise the count to 2. One Dispose leaves the instance
            // alive; the second reaches 0 and tears it down.
            if (--refCount == 0)
            {
                Thread.SetData(slot, null);
                if (instance is IDisposable)
                {
                    ((IDisposable)instance).Dispose();
                }
                instance = null;
            }            
        }

        public static ThreadContext<T> Current
        {
            get
            {
                // Returns null when nothing is installed on this thread. Unlike Existing, it adds
                // no reference, so its result must not be disposed.
                var ctx = (ThreadContext<T>)Thread.GetData(slot);
                return ctx;
            }
        }

        public static ThreadContext<T> Existing()
        {
            var ctx = (ThreadContext<T>)Thread.GetData(slot);
            if (ctx == null)
            {
                throw new Exception("No current ThreadContext");
            }
            ctx.refCount++;
            return ctx;
        }

        public static ThreadContext<T> Requires(Func<T> factory)
        {
            var ctx = ThreadContext<T>.Current;
            if (ctx == null)
            {
                ctx = new ThreadContext<T>(factory());
            }
            else
            {
                ctx.refCount++;
            }
            return ctx;            
        }

        public static ThreadContext<T> New(T instance)
        {
            var ctx = ThreadContext<T>.Current;
            if (ctx == null)
            {
                ctx = new ThreadContext<T>(instance);
            }
            else
            {
                throw new Exception("ThreadContext<" + typeof(T).Name + "> already exist");
            }
            return ctx;
        }

        public static void Install(T instance)
        {
            new ThreadContext<T>(instance);
        }
    }
}
