/*
 * Runs in the Container collection, so ContainerFixture has already registered the log4net-backed
 * ILogger and the XML settings provider that VariablesScope's root reads. The tests check that the
 * XML provider logs, reloads and saves its values, that the logger keeps message levels, and that
 * VariablesScope.New shadows names only until every holder of the scope has disposed it. The
 * memory appender is static and shared, so each test that inspects it clears it first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ComputerGuard.Common;
using ComputerGuard.Common.Logging;
using ComputerGuard.Common.Variables;
using Xunit;

namespace Common.Tests
{
    [Collection("Container")]
    public class ContainerTests
    {
        [Fact]
        public void XmlSettingsAreFoundSavedAndReloaded()
        {
            string path = ContainerFixture.TempFile(".xml");
            File.WriteAllText(path, ContainerFixture.Settings("8080"));
            ContainerFixture.Appender.Clear();
            var settings = new VariableProviderOnXmlFile(path);
            Assert.Equal("8080", settings.FindVariable("Port").Value);
            Assert.Null(settings.FindVariable("User"));
            // Loading logs each variable as an indented "name = value" line.
            Assert.Contains(ContainerFixture.Appender.GetEvents(), e => e.RenderedMessage == "    Port = 8080");

            File.WriteAllText(path, ContainerFixture.Settings("9090"));
            // Reload rereads the file, so 9090 replaces 8080; Save then writes the values held in
            // memory back to the deleted path, where a new provider finds them.
            settings.Reload();
            Assert.Equal("9090", settings.FindVariable("Port").Value);
            File.Delete(path);
            settings.Save();
            Assert.Equal("9090", new VariableProviderOnXmlFile(path).FindVariable("Port").Value);
        }

        [Fact]
        public void MissingSettingsFileStartsEmptyWithAWarning()
        {
            string path = ContainerFixture.TempFile(".xml");
            ContainerFixture.Appender.Clear();
            var settings = new VariableProviderOnXmlFile(path);
            // A missing file is not an error: the provider logs a warning and starts with no
            // variables, and saving and reloading that empty state still finds nothing.
            Assert.Contains(ContainerFixture.Appender.GetEvents(),
                e => e.Level == log4net.Core.Level.Warn && e.RenderedMessage == "Local settings was not found");
            Assert.Null(settings.FindVariable("Port"));
            settings.Save();
            settings.Reload();
            Assert.Null(settings.FindVariable("Port"));
        }

        [Fact]
        public void LoggerHandsMessagesToLog4Net()
        {
            ContainerFixture.Appender.Clear();
            var logger = DIContainer.Instance.Resolve<ILogger>();
            logger.Debug("d");
            logger.Warn("w");
            logger.Error("e");
            // Each call reaches log4net at the matching level, in call order.
            Assert.Equal(new[] { "DEBUG d", "WARN w", "ERROR e" },
                ContainerFixture.Appender.GetEvents().Select(e => e.Level + " " + e.RenderedMessage));
        }

        [Fact]
        public void ScopeOverTheRootShadowsItsNamesUntilDisposed()
        {
            var port = new Variable<int>("Port");
            Assert.Equal(8080, VariablesScope.Current.GetVariable(port));
            // The new scope shadows Greeting and adds User, while Port still falls through to the
            // root provider.
            using (VariablesScope.New("request", new Dictionary<string, object> { { "User", "ann" }, { "Greeting", "hi" } }))
            {
                Assert.Equal(8080, VariablesScope.Current.GetVariable(port));
                Assert.Equal("hi", VariablesScope.Current.GetString("Greeting"));
                Assert.Equal("ann", VariablesScope.Current.GetStringOrDefault("User", null));
            }
            Assert.Equal("hello", VariablesScope.Current.GetString("Greeting"));
            Assert.Null(VariablesScope.Current.FindVariable("User"));
        }

        [Fact]
        public void NestedScopesRestoreTheOuterScopeOnTheLastDispose()
        {
            var outer = VariablesScope.New("outer", new Dictionary<string, object> { { "User", "ann" } });
            var inner = VariablesScope.New("inner", new VariableProviderOnDictionary(new Dictionary<string, object> { { "User", "bob" } }));
            // Requires returns the current scope and adds a holder, so inner stays current after
            // its own dispose, and outer returns only once required is disposed too.
            var required = VariablesScope.Requires();
            Assert.Same(inner, required);
            Assert.Equal("bob", VariablesScope.Current.GetString("User"));
            inner.Dispose();
            Assert.Same(inner, VariablesScope.Current);
            required.Dispose();
            Assert.Same(outer, VariablesScope.Current);
            Assert.Equal("ann", VariablesScope.Current.GetString("User"));
            outer.Dispose();
            // With outer disposed the root is current again, and it has no User.
            Assert.Null(VariablesScope.Current.FindVariable("User"));
        }
    }
}
