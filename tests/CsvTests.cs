/*
 * Checks the CSV library in both directions. CSV turns objects, sequences and DataTables into rows
 * and writes them with a chosen separator, encoding and per-column formats, and CSVWriter writes
 * fields line by line. CSVDataReader reads a file or stream as an IDataReader whose first line is
 * the header. Each test writes to its own temporary path and reads the result back, so the
 * expectations are whole lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DRAROVO.Common.CSV;
using Xunit;

namespace Common.Tests
{
    public class Person
    {
        public string Name { get; set; }
        public DateTime Born { get; set; }
        public double Score { get; set; }
        public List<string> Tags { get; set; }
    }

    public class CsvTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh file name.
        /// </summary>
        readonly string path = ContainerFixture.TempFile(".csv");

        public CsvTests()
        {
            // Fixes number and date text, so 1.5 is written and parsed with a dot whatever the
            // machine's culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Each row array gives the Id and Name values in column order.
        /// </summary>
        static DataTable Table(params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        [Fact]
        public void WritesObjectsSequencesAndTables()
        {
            // The constructor argument is the pattern for DateTime values; the expected header
            // shows that Tags is not written, and "bob, jr" is quoted because it contains the
            // separator.
            var csv = new CSV("yyyy-MM-dd");
            var people = new List<Person>
            {
                new Person { Name = "ann", Born = new DateTime(2000, 1, 2), Score = 1.5 },
                new Person { Name = "bob, jr", Born = new DateTime(1999, 12, 31), Score = 2 }
            };
            csv.Write(csv.FromEnumerable(people), path);
            Assert.Equal(new[] { "Name,Born,Score", "ann,2000-01-02,1.5", "\"bob, jr\",1999-12-31,2" }, File.ReadAllLines(path));
            // Each Write replaces the file, so only the single object's header and row remain.
            csv.Write(csv.FromObject(people[0]), path);
            Assert.Equal(new[] { "Name,Born,Score", "ann,2000-01-02,1.5" }, File.ReadAllLines(path));

            // With ';' as separator, "a;b" is quoted but "c,d" is not, and a null cell becomes an
            // empty field. Embedded quotes are doubled and the newline stays inside the quotes, so
            // ReadAllLines splits that field into two lines; Encoding.Unicode also writes its
            // two-byte preamble first.
            csv.Write(csv.FromDataTable(Table(new object[] { 1, "a;b" }, new object[] { 2, "c,d" }, new object[] { 3, null }, new object[] { 4, "say \"hi\"\nnow" })), path, ';', Encoding.Unicode);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(path).Take(2));
            Assert.Equal(new[] { "Id;Name", "1;\"a;b\"", "2;c,d", "3;", "4;\"say \"\"hi\"\"", "now\"" }, File.ReadAllLines(path, Encoding.Unicode));
        }

        [Fact]
        public void FormatWritesExactlyTheColumnsFormat()
        {
            var csv = new CSV(null);
            // Format ties a format string to a column name: 1.5 with "0.00" gives 1.50, and 2.25m
            // with N2 gives 2.25.
            csv.Format("Score", "0.00");
            csv.Format("Total", "N2");
            var table = new DataTable();
            table.Columns.Add("Score", typeof(double));
            table.Columns.Add("Total", typeof(decimal));
            table.Rows.Add(1.5, 2.25m);
            csv.Write(csv.FromDataTable(table), path);
            Assert.Equal(new[] { "Score,Total", "1.50,2.25" }, File.ReadAllLines(path));
        }

        [Fact]
        public void ExtensionWritesTablesSequencesAndSingleObjects()
        {
            var csv = new CSV("yyyy-MM-dd");
            // These Write calls take the table, list or single object itself instead of going
            // through FromDataTable, FromEnumerable or FromObject.
            csv.Write(Table(new object[] { 1, "a" }), path);
            Assert.Equal(new[] { "Id,Name", "1,a" }, File.ReadAllLines(path));

            var ann = new Person { Name = "ann", Born = new DateTime(2000, 1, 2), Score = 1.5 };
            var bob = new Person { Name = "bob", Born = new DateTime(1999, 12, 31), Score = 2 };
            csv.Write(new List<Person> { ann, bob }, path);
            Assert.Equal(new[] { "Name,Born,Score", "ann,2000-01-02,1.5", "bob,1999-12-31,2" }, File.ReadAllLines(path));
            csv.Write(bob, path);
            Assert.Equal(new[] { "Name,Born,Score", "bob,1999-12-31,2" }, File.ReadAllLines(path));
            // An int offers no properties to become columns, so the header and both rows come out
            // as empty lines.
            csv.Write(new List<int> { 1, 2 }, path);
            Assert.Equal(new[] { "", "", "" }, File.ReadAllLines(path));
        }

        [Fact]
        public void WriterFromTheFactoryWritesHeaderAndLines()
        {
            // Disposing the scope returned by BeginHeader or BeginLine ends that line; the file is
            // read only after the writer itself is disposed.
            using (var writer = new CSVWriter.Factory().Create(path))
            {
                using (writer.BeginHeader())
                {
                    writer.WriteField("A");
                    writer.WriteField("B");
                }
                using (writer.BeginLine())
                {
                    writer.WriteField("1");
                    writer.WriteField("2");
                }
            }
            Assert.Equal(new[] { "A,B", "1,2" }, File.ReadAllLines(path));
        }

        [Fact]
        public void ReaderReadsACommaFileWithTypedGetters()
        {
            // The first line supplies the column names, and the typed getters parse field text,
            // for example 31 as an int and the date text as a DateTime.
            File.WriteAllText(path, "Name,Age,Born,Score\nann,31,2000-01-02,1.5\nbob,42,1999-12-31,2\n");
            using (var reader = new CSVDataReader(path))
            {
                Assert.True(reader.Read());
                Assert.Equal("ann", reader.GetString(reader.GetOrdinal("Name")));
                Assert.Equal(31, reader.GetInt32(reader.GetOrdinal("Age")));
                Assert.Equal(new DateTime(2000, 1, 2), reader.GetDateTime(2));
                Assert.Equal(1.5, reader.GetDouble(3));
                Assert.True(reader.Read());
                Assert.Equal("bob", reader["Name"]);
                Assert.False(reader.Read());
                // Column names are matched with case, so "name" is not found and
                // KeyNotFoundException is thrown.
                Assert.Throws<KeyNotFoundException>(() => reader.GetOrdinal("name"));
            }
            using (var reader = new CSVDataReader(path))
            {
                // The reader can also be enumerated as IDataRecord rows.
                Assert.Equal(new[] { "ann", "bob" }, reader.Cast<IDataRecord>().Select(r => (string)r["Name"]));
            }
        }

        [Fact]
        public void ReaderOverATabStreamFillsADataTable()
        {
            // Over a stream, the tab-separated text gives columns A and B in the schema table;
            // DataTable.Load keeps the values as strings and leaves the reader closed.
            var reader = new CSVDataReader(new MemoryStream(Encoding.UTF8.GetBytes("A\tB\n1\t2\n3\t4\n")), true);
            Assert.Equal(new[] { "A", "B" }, reader.GetSchemaTable().Rows.Cast<DataRow>().Select(r => (string)r["ColumnName"]));
            var table = new DataTable();
            table.Load(reader);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("4", table.Rows[1]["B"]);
            Assert.True(reader.IsClosed);
        }

        [Fact]
        public void HasRowsTellsWhetherTheFileHoldsDataRows()
        {
            File.WriteAllText(path, "A,B\n1,2\n3,4\n");
            using (var reader = new CSVDataReader(path))
            {
                // HasRows reports data rows, not the header: it stays true after the first Read
                // and is false for a header-only file.
                Assert.True(reader.HasRows);
                Assert.True(reader.Read());
                Assert.True(reader.HasRows);
            }
            File.WriteAllText(path, "A,B\n");
            using (var reader = new CSVDataReader(path))
            {
                Assert.False(reader.HasRows);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void ReaderRefusesAnEmptyFileOrStream()
        {
            File.WriteAllText(path, "");
            // A file or stream with no content is refused with ArgumentException, and the refused
            // stream is closed, so CanRead is false.
            Assert.Throws<ArgumentException>(() => new CSVDataReader(path));
            var stream = new MemoryStream();
            Assert.Throws<ArgumentException>(() => new CSVDataReader(stream, false));
            Assert.False(stream.CanRead);
        }
    }
}
