using System;
using System.Data;
using Castle.MicroKernel.Registration;
using ComputerGuard.Common;
using ComputerGuard.Common.Logging;
using ComputerGuard.Common.Variables;
using DRAROVO.Common.CSV;
using log4net;
using log4net.Config;

namespace Example
{
    /// <summary>
    /// Copies a comma-separated file through a DataTable, writing it with the separator that the
    /// settings file names: dotnet run --project example -- SETTINGS.xml IN.csv OUT.csv
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: dotnet run --project example -- SETTINGS.xml IN.csv OUT.csv");
                return 1;
            }

            // The settings provider logs through the ILogger of the container, so that comes first.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly));
            DIContainer.Instance.Register(Component.For<ILogger>()
                .Instance(new LoggerOnLog4Net(LogManager.GetLogger(typeof(Program)))));
            DIContainer.Instance.Register(Component.For<IVariableProvider>()
                .Instance(new VariableProviderOnXmlFile(args[0])));

            string separator = VariablesScope.Current.GetStringOrDefault("Separator", ",");

            DataTable table = new DataTable();
            using (CSVDataReader reader = new CSVDataReader(args[1]))
            {
                table.Load(reader);
            }

            CSV csv = new CSV(null);
            csv.Write(csv.FromDataTable(table), args[2], separator[0]);
            Console.WriteLine("Wrote " + table.Rows.Count + " rows to " + args[2]);
            return 0;
        }
    }
}
