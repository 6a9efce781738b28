/*
 * Exercises the shared helpers with xUnit: typed reads through IVariableProvider and the
 * fall-through order of VariableProviderCollection, reference-counted ThreadContext<T> lifetimes,
 * and the date, file, object, type and string helpers. These classes do not join the Container
 * collection; each test builds its own providers, contexts or files. The variable tests check both
 * the returned values and the exception text for names with no default. Two of them check how the
 * collection guards against a lookup of a name that is already being evaluated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using ComputerGuard.Common;
using ComputerGuard.Common.Logging;
using ComputerGuard.Common.Variables;
using Xunit;

namespace Common.Tests
{
    public class VariablesTests
    {
        [Fact]
        public void TypedGettersConvertValuesAndFallBackToDefaults()
        {
            // The dictionary holds raw strings and one null; the getters below are expected to
            // convert text such as "5" to the requested type and to treat the null entry as having
            // no value.
            IVariableProvider vars = new VariableProviderOnDictionary(new Dictionary<string, object>
                { { "Flag", "true" }, { "Count", "5" }, { "List", " a, b ,c" }, { "Empty", null } });
            Assert.Equal(5, vars.GetVariable(new Variable<int>("Count")));
            // A missing name falls back to the default given to Variable<T>, here 7.
            Assert.Equal(7, vars.GetVariable(new Variable<int>("Missing", 7)));
            Assert.Equal(5, vars.GetVariable(new Variable<int?>("Count")));
            // For a nullable type the null entry comes back as null instead of raising the
            // no-default error.
            Assert.Null(vars.GetVariable(new Variable<int?>("Empty")));
            Assert.True(vars.GetBoolean("Flag"));
            Assert.Equal(5, vars.GetInt32("Count"));
            Assert.Equal("5", vars.GetString("Count"));
            Assert.True(vars.GetBooleanOrDefault("Flag", false));
            Assert.True(vars.GetBooleanOrDefault("Missing", true));
            Assert.Equal(5, vars.GetInt32OrDefault("Count", 9));
            Assert.Equal(9, vars.GetInt32OrDefault("Missing", 9));
            Assert.Equal("5", vars.GetStringOrDefault("Count", "x"));
            Assert.Equal("x", vars.GetStringOrDefault("Missing", "x"));
            // " a, b ,c" is split at the commas and each part trimmed, giving a, b and c; the null
            // entry gives an empty list, not an error.
            Assert.Equal(new[] { "a", "b", "c" }, vars.GetStringList("List"));
            Assert.Empty(vars.GetStringList("Empty"));
            // The untyped GetVariable returns the stored object itself, here the string "5".
            Assert.Equal("5", vars.GetVariable("Count").Value);
        }

        [Fact]
        public void MissingVariablesWithoutDefaultThrow()
        {
            // VariableProviderEmpty knows no names, so each getter called here without a default
            // must throw, and the message names the variable.
            IVariableProvider vars = new VariableProviderEmpty();
            var ex = Assert.Throws<Exception>(() => vars.GetVariable(new Variable<int>("Port")));
            Assert.Equal("No default value exists for variable: Port", ex.Message);
            Assert.Throws<Exception>(() => vars.GetBoolean("Port"));
            Assert.Throws<Exception>(() => vars.GetInt32("Port"));
            Assert.Throws<Exception>(() => vars.GetString("Port"));
            Assert.Throws<Exception>(() => vars.GetVariable("Port"));
            Assert.Throws<Exception>(() => vars.GetStringList("Port"));
        }

        [Fact]
        public void CollectionAnswersFromTheFirstProviderThatKnowsTheName()
        {
            // FromDictionary turns string pairs into VariablePair items, which the delegate
            // provider searches by name; it returns null for a name it lacks, such as User.
            var pairs = VariableProviderExtensions.FromDictionary(new Dictionary<string, string> { { "Port", "80" } });
            var coll = new VariableProviderCollection();
            coll.Add(new VariableProviderEmpty());
            coll.Add(new VariableProviderOnDelegate(name => pairs.FirstOrDefault(p => p.Name == name), () => pairs));
            coll.Add(new VariableProviderOnDictionary(new Dictionary<string, object> { { "Port", "90" }, { "User", "ann" } }));
            // Port is found by the delegate provider, added before the dictionary, so 80 wins over
            // 90; User is missing there and falls through to the dictionary; Host is known by
            // none, so FindVariable gives null instead of throwing.
            Assert.Equal(80, coll.GetInt32("Port"));
            Assert.Equal("ann", coll.GetString("User"));
            Assert.Null(coll.FindVariable("Host"));
        }

        [Fact]
        public void CollectionRefusesARecursiveLookupOfTheSameName()
        {
            var coll = new VariableProviderCollection();
            // Evaluating Url calls back into the collection: the lookup of Host succeeds, but the
            // nested lookup of Url itself is refused as not found, so its default is used instead
            // of recursing without end, giving "h" + "/" + "guarded".
            coll.Add(new VariableProviderOnDelegate(name => new VariablePair
            {
                Name = name,
                Value = name == "Host" ? "h" : coll.GetString("Host") + "/" + coll.GetStringOrDefault(name, "guarded")
            }, null));
            Assert.Equal("h/guarded", coll.GetString("Url"));
        }

        [Fact]
        public void CollectionLetsAnotherThreadLookUpANameThatIsBeingEvaluated()
        {
            var entered = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var coll = new VariableProviderCollection();
            coll.Add(new VariableProviderOnDelegate(name =>
            {
                // Only the first call blocks: it signals entered and waits for release, at most
                // five seconds, so the main thread can look up the same name while that evaluation
                // is still in progress.
                if (!entered.IsSet)
                {
                    entered.Set();
                    release.Wait(5000);
                }
                return new VariablePair { Name = name, Value = "v" };
            }, null));
            // The first lookup of Host runs on a pool thread and stays inside the delegate until
            // release is set.
            var first = Task.Run(() => coll.GetString("Host"));
            entered.Wait();
            // The guard against re-entry holds per thread: this second lookup of Host is answered
            // with "v" instead of being refused as recursive.
            Assert.Equal("v", coll.GetString("Host"));
            release.Set();
            // Once released, the first thread finishes with the same value.
            Assert.Equal("v", first.Result);
        }
    }

    public class ThreadContextTests
    {
        class Resource : IDisposable
        {
            /// <summary>
            /// Set by Dispose, so the test can see when ThreadContext disposed the instance it
            /// held.
            /// </summary>
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
            }
        }

        class Installed
        {
        }

        [Fact]
        public void ContextIsCountedAndItsInstanceDisposedOnTheLastDispose()
        {
            var res = new Resource();
            // Requires creates a context from the factory when none is current; New then throws
            // because one exists, while Existing and a second Requires join the current one, the
            // latter ignoring its factory, so the instance is still res.
            var ctx = ThreadContext<Resource>.Requires(() => res);
            Assert.Throws<Exception>(() => ThreadContext<Resource>.New(new Resource()));
            var existing = ThreadContext<Resource>.Existing();
            var required = ThreadContext<Resource>.Requires(() => new Resource());
            Assert.Same(res, required.Instance);
            Assert.Same(ctx, ThreadContext<Resource>.Current);
            // Three holders share the context: two disposes leave res alive, and only the third
            // disposes it and clears Current, after which Existing throws.
            ctx.Dispose();
            existing.Dispose();
            Assert.False(res.Disposed);
            required.Dispose();
            Assert.True(res.Disposed);
            Assert.Null(ThreadContext<Resource>.Current);
            Assert.Throws<Exception>(() => ThreadContext<Resource>.Existing());

            // With no context current, New succeeds, and leaving the using block removes it again.
            using (var ctx2 = ThreadContext<Resource>.New(new Resource()))
            {
                Assert.Same(ctx2, ThreadContext<Resource>.Current);
            }
            Assert.Null(ThreadContext<Resource>.Current);
        }

        [Fact]
        public void InstallMakesTheInstanceCurrentInPlaceOfAnother()
        {
            var first = new Installed();
            var second = new Installed();
            // Install makes the given instance current, and a second Install replaces the first
            // instead of throwing as New does while a context exists.
            ThreadContext<Installed>.Install(first);
            Assert.Same(first, ThreadContext<Installed>.Current.Instance);
            Assert.Same(first, ThreadContext<Installed>.Existing().Instance);
            ThreadContext<Installed>.Install(second);
            Assert.Same(second, ThreadContext<Installed>.Current.Instance);
            ThreadContext<Installed>.Current.Dispose();
        }
    }

    public class HelpersTests
    {
        [Fact]
        public void DateSpansAddAndDatesFormat()
        {
            // DateSpan.Parse takes three slash-separated numbers; adding the parsed span to a
            // DateTime is expected to give the date in the next assertion.
            var date = new DateTime(2000, 1, 31).Add(DateSpan.Parse("1/2/3"));
            Assert.Equal(new DateTime(2003, 4, 1), date);
            // ToISOString writes the date with no fraction or offset.
            Assert.Equal("2003-04-01T00:00:00", DateTimeHelpers.ToISOString(date));
            string expected = "log-" + DateTime.Now.ToString("yyyy") + "-" + DateTime.Now.ToString("MM") + ".txt";
            // Interpolate replaces each braced pattern with the current time in that format, so
            // the expected name is built from DateTime.Now.
            Assert.Equal(expected, DateTimeHelpers.Interpolate("log-{yyyy}-{MM}.txt"));
        }

        [Fact]
        public void DateSpanParseRefusesBadText()
        {
            // Too few parts or a non-numeric part both throw, and the message quotes the rejected
            // text.
            Assert.Equal("Invalid time span string: 1/2", Assert.Throws<Exception>(() => DateSpan.Parse("1/2")).Message);
            Assert.Equal("Invalid time span string: a/2/3", Assert.Throws<Exception>(() => DateSpan.Parse("a/2/3")).Message);
        }

        [Fact]
        public void FilesAreWrittenReadAndPlacedNextToTheExe()
        {
            // An empty extension gives an unused directory name, so EnsureParentDirectory has to
            // create both that directory and sub before the write.
            string path = Path.Combine(ContainerFixture.TempFile(""), "sub", "data.bin");
            FileHelpers.EnsureParentDirectory(path);
            FileHelpers.WriteFileContent(path, new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, FileHelpers.ReadFileContent(path));
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // GetMemStream copies the file into memory and rewinds to position 0, so the copy
                // reads from the start.
                var mem = FileHelpers.GetMemStream(fs);
                Assert.Equal(0, mem.Position);
                Assert.Equal(new byte[] { 1, 2, 3 }, mem.ToArray());
            }
            // The file name comes first and the folder second, and the path is built under
            // AppContext.BaseDirectory.
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "conf", "a.xml"), FileHelpers.GetFilePathNextToExe("a.xml", "conf"));
        }

        [Fact]
        public void ObjectsBecomeDictionariesAndAreDeserialized()
        {
            // Each property of the anonymous object becomes a key holding its value, so Age
            // compares equal to 31; a null object gives null, not an empty dictionary.
            var dict = ObjectHelpers.ObjectToDictionary(new { Name = "ann", Age = 31 });
            Assert.Equal("ann", dict["Name"]);
            Assert.Equal(31, dict["Age"]);
            Assert.Null(ObjectHelpers.ObjectToDictionary(null));

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new List<int> { 1, 2 });
            // Deserialize takes base64 text of BinaryFormatter output and returns the object
            // graph, here the list of 1 and 2.
            Assert.Equal(new List<int> { 1, 2 }, ObjectHelpers.Deserialize(Convert.ToBase64String(stream.ToArray())));
        }

        [Fact]
        public void TypeCacheFiltersByNamespaceAndBaseTypeAndIgnoresCase()
        {
            var cache = new TypeCache();
            // Only types of the given assembly in the named namespace and assignable to
            // IVariableProvider are added; FindType ignores case, and names outside that filter
            // give null.
            cache.AddTypes(typeof(ILogger).Assembly, "ComputerGuard.Common.Variables", typeof(IVariableProvider));
            Assert.Equal(typeof(VariableProviderOnXmlFile), cache.FindType("variableprovideronxmlfile"));
            Assert.Null(cache.FindType("VariablePair"));
            Assert.Null(cache.FindType("NullLogger"));
        }

        [Fact]
        public void JoinSeparatesNumbers()
        {
            // Join formats each number and puts the separator only between items.
            Assert.Equal("1, 2, 3", StringHelpers.Join(new[] { 1, 2, 3 }, ", "));
        }
    }
}
