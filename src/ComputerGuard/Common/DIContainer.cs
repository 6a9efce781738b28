/*
 * Holds one process-wide Castle Windsor container, created when the type initializes and exposed
 * through the static Instance property.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace ComputerGuard.Common
{
    public class DIContainer
    {
        public static WindsorContainer Instance
        {
            get { return container; }
        }

        private static WindsorContainer container = new WindsorContainer();
    }
}
