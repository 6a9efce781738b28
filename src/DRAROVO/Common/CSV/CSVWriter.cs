/*
 * Writes comma-separated text to a file. BeginHeader or BeginLine resets the separator state and
 * returns a guard whose Dispose ends that line, and WriteField puts a comma before each field but
 * the first of a line. Values are written as given, with no quoting or escaping. Factory creates
 * writers through ICSVWriterFactory.
 */
using System;
using System.IO;

namespace DRAROVO.Common.CSV {
    public interface ICSVWriter : IDisposable {
        IDisposable BeginHeader();
        void EndHeader();
        IDisposable BeginLine();
        void EndLine();
        void WriteField(string value);
    }

    public interface ICSVWriterFactory {
        ICSVWriter Create(string filePath);
    }

    public class CSVWriter : ICSVWriter {
        StreamWriter writer;
        /// <summary>
        /// True until the first field of the current line is written; reset by BeginHeader and
        /// BeginLine.
        /// </summary>
        bool firstField;

        public CSVWriter(string filePath) {
            writer = new StreamWriter(filePath);
            firstField = true;
        }

        #region Header

        /// <summary>
        /// Disposing this guard, as at the end of a using block, writes the header's line break
        /// through EndHeader.
        /// </summary>
        class HeaderGuard : IDisposable {
            CSVWriter writer;

            public HeaderGuard(CSVWriter writer) {
                this.writer = writer;
            }

            public void Dispose() {
                writer.EndHeader();
            }
        }

        public IDisposable BeginHeader() {
            firstField = true;
            return new HeaderGuard(this);
        }

        public void EndHeader() {
            // Close the hader line
            writer.WriteLine();
        }

        #endregion

        #region Line

        /// <summary>
        /// Disposing this guard writes the line break through EndLine.
        /// </summary>
        class LineGuard : IDisposable {
            CSVWriter writer;

            public LineGuard(CSVWriter writer) {
                this.writer = writer;
            }

            public void Dispose() {
                writer.EndLine();
            }
        }

        public IDisposable BeginLine() {
            firstField = true;
            return new LineGuard(this);
        }

        public void EndLine() {
            // Close the line
            writer.WriteLine();
        }

        #endregion

        #region Write field

        /// <summary>
        /// After BeginLine, writing "a" then "b" produces "a,b"; a value already holding a comma
        /// adds an extra column.
        /// </summary>
        public void WriteField(string value) {
            if (!firstField) {
                writer.Write(",");
            }
            writer.Write(value);
            firstField = false;
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// writer is null afterwards, so any later write throws NullReferenceException.
        /// </summary>
        public void Dispose() {
            writer.Close();
            writer = null;
        }

        #endregion

        #region Factory

        public class Factory : ICSVWriterFactory {
            public ICSVWriter Create(string filePath) {
                return new CSVWriter(filePath);
            }
        }

        #endregion
    }
}
