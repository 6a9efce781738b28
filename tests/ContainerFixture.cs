using System;
using System.IO;
using Castle.MicroKernel.Registration;
using ComputerGuard.Common;
using ComputerGuard.Common.Logging;
using ComputerGuard.Common.Variables;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Registers ILogger and IVariableProvider in DIContainer.Instance once, as a caller does: the
    /// logger writes to a memory appender, and the settings file holds Port = 8080 and
    /// Greeting = hello. VariablesScope's root is built over that provider.
    /// </summary>
    public class ContainerFixture
    {
        public static readonly MemoryAppender Appender = new MemoryAppender();

        public ContainerFixture()
        {
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(ContainerFixture).Assembly), Appender);
            string path = TempFile(".xml");
            File.WriteAllText(path, Settings("8080"));
            DIContainer.Instance.Register(Component.For<ILogger>()
                .Instance(new LoggerOnLog4Net(LogManager.GetLogger(typeof(ContainerFixture)))));
            DIContainer.Instance.Register(Component.For<IVariableProvider>()
                .Instance(new VariableProviderOnXmlFile(path)));
        }

        public static string Settings(string port)
        {
            return "<Settings><Globals>" +
                "<Global><Name>Port</Name><Value>" + port + "</Value></Global>" +
                "<Global><Name>Greeting</Name><Value>hello</Value></Global>" +
                "</Globals></Settings>";
        }

        public static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }
    }

    [CollectionDefinition("Container")]
    public class ContainerCollection : ICollectionFixture<ContainerFixture>
    {
    }
}
