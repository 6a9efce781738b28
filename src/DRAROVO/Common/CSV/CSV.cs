/*
 * Writes rows to a CSV file through an adaptor that supplies column names and records of field
 * values. Write emits one header line of column names, then one line per record. Each field is
 * converted through a per-column format, the configured date format or ToString, and is quoted
 * when it contains the separator, a quote or a line break. Format must be called before Write for
 * its patterns to take effect.
 */
namespace DRAROVO.Common.CSV
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Data;
    using System.IO;

    public class CSV
    {
        /// <summary>
        /// Used for DateTime fields only when it is not null or empty and the column has no format
        /// of its own.
        /// </summary>
        private string dateFormat;
        /// <summary>
        /// Maps a column name to the format pattern that Format registered for it.
        /// </summary>
        private Dictionary<string, string> formatters;

        public CSV(string dateFormat)
        {
            this.dateFormat = dateFormat;
            this.formatters = new Dictionary<string, string>();
        }

        public ICSVAdaptor FromObject<T>(T obj)
        {
            return new ObjectCSVAdaptor<T>(obj);
        }

        public ICSVAdaptor FromEnumerable<T>(IEnumerable<T> e)
        {
            return new EnumerableCSVAdaptor<T>(e);
        }

        public ICSVAdaptor FromDataTable(DataTable table)
        {
            return new DataTableCSVAdaptor(table);
        }

        public void Write(ICSVAdaptor adaptor, string filePath, char? separator = null, Encoding encoding = null)
        {
            if (separator == null)
            {
                separator = ',';
            }
            if (encoding == null)
            {
                // With Encoding.UTF8, StreamWriter writes a byte-order mark at the start of the
                // file.
                encoding = Encoding.UTF8;
            }

            var columns = adaptor.GetColumns();
            // Any of these characters in a field forces that field into quotes.
            char[] quoted = { separator.Value, '"', '\r', '\n' };
            // FileMode.Create overwrites any existing file at filePath.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (StreamWriter writer = new StreamWriter(fs, encoding))
                {
                    bool first = true;

                    // write header
                    foreach (var column in columns)
                    {
                        if (!first)
                        {
                            writer.Write(separator.Value);
                        }
                        // Header names are written as given, without the quoting applied to data
                        // fields.
                        writer.Write(column);                        
                        first = false;
                    }
                    writer.WriteLine();

                    // write data
                    var fields = adaptor.GetData();
                    foreach (var record in fields)
                    {
                        first = true;
                        // Field i is paired with columns[i], so a non-null field beyond the column
                        // count throws IndexOutOfRangeException; null fields still get their
                        // separators.
                        for (int i = 0; i < record.Length; i++)
                        {
                            var field = record[i];
                            if (!first)
                            {
                                writer.Write(separator.Value);
                            }

                            // A null field writes nothing between the separators, which gives an
                            // empty field, as in a,,c.
                            if (field != null)
                            {
                                string value = ConvertFieldToString(columns[i], field);
                                bool needsQuotes = value.IndexOfAny(quoted) >= 0;
                                if (needsQuotes)
                                {
                                    writer.Write("\"");
                                }
                                // Embedded quotes are doubled: He said "hi" is written as "He said
                                // ""hi""", with outer quotes added because the value contains a
                                // quote.
                                writer.Write(value.Replace("\"", "\"\""));
                                if (needsQuotes)
                                {
                                    writer.Write("\"");
                                }
                            }
                            first = false;
                        }
                        writer.WriteLine();
                    }
                }
            }
        }

        private string ConvertFieldToString(string column, object field)
        {
            if (field == null)
            {
                return null;
            }

            if (this.formatters.ContainsKey(column))
            {
                // A pattern "0.00" registered for column Price turns 3.5 into "3.50", using the
                // current culture's number separators.
                var value = String.Format("{0:" + this.formatters[column] + "}", field);
                return value;
            }
            else if (!string.IsNullOrEmpty(dateFormat) && field is DateTime)
            {
                // DateTime.ToString with the stored pattern also uses the current culture.
                string value = ((DateTime)field).ToString(dateFormat);
                return value;
            }
            else
            {
                return field.ToString();
            }
        }

        public static bool IsPrimitiveType(Type type)
        {
            // Type.IsPrimitive covers bool, char and the built-in integer and floating types but
            // not decimal, so decimal returns false here; string, DateTime and DateTime? are added
            // explicitly.
            if (type.IsPrimitive)
            {
                return true;
            }
            if (type == typeof(string))
            {
                return true;
            }
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return true;
            }
            return false;
        }

        public void Format(string name, string format)
        {
            // Dictionary.Add throws ArgumentException if the column already has a format.
            this.formatters.Add(name, format);
        }
    }

}
