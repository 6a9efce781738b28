/*
 * Reads delimited text from a file or stream as a forward-only DbDataReader. The constructor
 * consumes the first line as column headers and builds a name-to-index map; each Read splits the
 * next line into the current field array on a comma or a tab, and the typed getters convert those
 * strings with Convert. Every column reports string as its type and no value reports as null.
 * Close releases the text reader and the underlying stream and clears the cached state, after
 * which most members throw through EnsureOpened. Splitting has no quoting or escaping, so a comma
 * inside a value starts a new field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Common;
using System.Collections;
using System.Data;

namespace DRAROVO.Common.CSV {
    public class CSVDataReader : DbDataReader {
        /// <summary>
        /// Set only by the path constructor; fs or stream being non-null is what EnsureOpened and
        /// IsClosed treat as open.
        /// </summary>
        FileStream fs = null;
        Stream stream = null;
        StreamReader reader = null;
        /// <summary>
        /// Values of the line read by the last successful Read, null before the first Read; split
        /// independently of the header, so its length can differ from columns.Length.
        /// </summary>
        string[] fields = null;
        string[] columns = null;
        /// <summary>
        /// Header name to column index, built once in the constructor and used by GetOrdinal and
        /// the string indexer.
        /// </summary>
        Dictionary<string, int> ordinals = null;
        /// <summary>
        /// Built on the first GetSchemaTable call and cached until Close.
        /// </summary>
        DataTable dtSchema = null;
        bool isTabSeparator = false;

        public CSVDataReader(string filePath, bool isTabSeparator) {
            try {
                // FileShare.Read lets other readers open the same file while this one holds it.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                reader = new StreamReader(fs);
                string headers = reader.ReadLine();
                // ReadLine returns null only at end of stream, so a file with no lines has no
                // header and is rejected.
                if (headers == null) {
                    throw new ArgumentException("File: " + filePath + " is empty");
                }
                if (isTabSeparator) {
                    this.isTabSeparator = true;
                    columns = headers.Split('\t');
                } else {
                    columns = headers.Split(',');
                }

                ordinals = new Dictionary<string, int>();
                for (int i = 0; i < columns.Length; i++) {
                    // Dictionary.Add throws on a repeated header, e.g. "a,b,a" fails at index 2,
                    // and the catch below then closes the file.
                    ordinals.Add(columns[i], i);
                }

                fields = null;
            }
            catch {
                // Releases whatever was opened before the failure, then rethrows the original
                // exception unchanged.
                Close();
                throw;
            }
        }

        /// <summary>
        /// The stream is taken over: Close later closes it, so the caller's stream is closed along
        /// with this reader.
        /// </summary>
        public CSVDataReader(Stream stream, bool isTabSeparator) {
            try {
                this.stream = stream;
                reader = new StreamReader(this.stream);
                string headers = reader.ReadLine();
                if (headers == null) {
                    throw new ArgumentException("File is empty");
                }
                if (isTabSeparator) {
                    this.isTabSeparator = true;
                    columns = headers.Split('\t');
                } else {
                    columns = headers.Split(',');
                }

                ordinals = new Dictionary<string, int>();
                for (int i = 0; i < columns.Length; i++) {
                    ordinals.Add(columns[i], i);
                }

                fields = null;
            }
            catch {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Comma-separated by default.
        /// </summary>
        public CSVDataReader(string filePath)
            : this(filePath, false) {
        }

        protected override void Dispose(bool disposing) {
            if (!disposing) {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Close nulls both fs and stream, so after it any member calling this throws
        /// InvalidOperationException.
        /// </summary>
        void EnsureOpened() {
            if (fs == null && stream == null) {
                throw new InvalidOperationException("Reader was closed");
            }
        }

        /// <summary>
        /// Each resource is nulled after closing, so a second Close finds nothing left to release.
        /// </summary>
        public override void Close() {
            if (reader != null) {
                reader.Close();
                reader = null;
            }

            if (fs != null) {
                fs.Close();
                fs = null;
            }

            if (stream != null) {
                stream.Close();
                stream = null;
            }

            fields = null;
            dtSchema = null;
            columns = null;
        }

        public override int Depth {
            get {
                EnsureOpened();
                return 1;
            }
        }

        /// <summary>
        /// Before the first Read this is the header count; afterwards it is the current line's
        /// count, e.g. header "a,b,c" then line "1,2" gives 3, then 2.
        /// </summary>
        public override int FieldCount {
            get {
                EnsureOpened();
                if (fields == null) {
                    return columns.Length;
                }
                return fields.Length;
            }
        }

        /// <summary>
        /// Typed getters convert the current line's string; before the first Read fields is null
        /// and they throw NullReferenceException, and text in the wrong format throws
        /// FormatException.
        /// </summary>
        public override bool GetBoolean(int ordinal) {
            EnsureOpened();
            return Convert.ToBoolean(fields[ordinal]);
        }

        public override byte GetByte(int ordinal) {
            EnsureOpened();
            return Convert.ToByte(fields[ordinal]);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
            EnsureOpened();
            throw new Exception("The method or operation is not implemented.");
        }

        public override char GetChar(int ordinal) {
            EnsureOpened();
            return Convert.ToChar(fields[ordinal]);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
            EnsureOpened();
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Every column is reported as string, matching GetFieldType.
        /// </summary>
        public override string GetDataTypeName(int ordinal) {
            EnsureOpened();
            return typeof(string).Name;
        }

        public override DateTime GetDateTime(int ordinal) {
            EnsureOpened();
            return Convert.ToDateTime(fields[ordinal]);
        }

        public override decimal GetDecimal(int ordinal) {
            EnsureOpened();
            return Convert.ToDecimal(fields[ordinal]);
        }

        public override double GetDouble(int ordinal) {
            EnsureOpened();
            // Convert parses with the current culture, so whether "1.5" or "1,5" is accepted
            // depends on it.
            return Convert.ToDouble(fields[ordinal]);
        }

        /// <summary>
        /// DbEnumerator advances this same reader through Read, so enumerating consumes its rows.
        /// </summary>
        public override IEnumerator GetEnumerator() {
            EnsureOpened();
            return new DbEnumerator(this);
        }

        public override Type GetFieldType(int ordinal) {
            EnsureOpened();
            return typeof(string);
        }

        public override float GetFloat(int ordinal) {
            EnsureOpened();
            // Parsed as double first and then narrowed, so precision beyond float is dropped.
            return (float)Convert.ToDouble(fields[ordinal]);
        }

        public override Guid GetGuid(int ordinal) {
            EnsureOpened();
            throw new Exception("The method or operation is not implemented.");
        }

        public override short GetInt16(int ordinal) {
            EnsureOpened();
            return Convert.ToInt16(fields[ordinal]);
        }

        public override int GetInt32(int ordinal) {
            EnsureOpened();
            return Convert.ToInt32(fields[ordinal]);
        }

        public override long GetInt64(int ordinal) {
            EnsureOpened();
            return Convert.ToInt64(fields[ordinal]);
        }

        public override string GetName(int ordinal) {
            EnsureOpened();
            // Names come from the header, so an ordinal past the header count throws
            // IndexOutOfRangeException even when the current line has more fields.
            return columns[ordinal];
        }

        public override int GetOrdinal(string name) {
            EnsureOpened();
            // Matching is exact and case-sensitive; an unknown name throws KeyNotFoundException.
            return ordinals[name];
        }

        /// <summary>
        /// One schema row per header column, with four descriptive columns; the result is cached in
        /// dtSchema.
        /// </summary>
        public override DataTable GetSchemaTable() {
            EnsureOpened();
            if (dtSchema == null) {
                dtSchema = new DataTable();
                DataColumn dcColName = new DataColumn("ColumnName", typeof(string));
                dtSchema.Columns.Add(dcColName);

                DataColumn dcBaseColName = new DataColumn("BaseColumnName", typeof(string));
                dtSchema.Columns.Add(dcBaseColName);

                DataColumn dcOrdinal = new DataColumn("ColumnOrdinal", typeof(int));
                dtSchema.Columns.Add(dcOrdinal);

                DataColumn dcSize = new DataColumn("ColumnSize", typeof(int));
                dtSchema.Columns.Add(dcSize);

                for (int i = 0; i < columns.Length; i++) {
                    DataRow dr = dtSchema.NewRow();
                    dr[dcColName] = columns[i];
                    dr[dcBaseColName] = columns[i];
                    dr[dcOrdinal] = i;
                    // The same size is reported for every column, whatever the data's lengths.
                    dr[dcSize] = 256;
                    dtSchema.Rows.Add(dr);
                }
            }

            return dtSchema;
        }

        public override string GetString(int ordinal) {
            EnsureOpened();
            return fields[ordinal];
        }

        public override object GetValue(int ordinal) {
            EnsureOpened();
            return fields[ordinal];
        }

        /// <summary>
        /// Copies FieldCount values without checking values.Length, so a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override int GetValues(object[] values) {
            EnsureOpened();
            int fieldCount = FieldCount;
            for (int i = 0; i < fieldCount; i++) {
                values[i] = GetValue(i);
            }
            return fieldCount;
        }

        public override bool HasRows {
            get {
                EnsureOpened();
                // True once a line has been read, or while the next line is there to read.
                return fields != null || reader.Peek() >= 0;
            }
        }

        public override bool IsClosed {
            get {
                return fs == null && stream == null;
            }
        }

        public override bool IsDBNull(int ordinal) {
            EnsureOpened();
            // Fields are split from text and never null; an empty field is an empty string.
            return false;
        }

        public override bool NextResult() {
            EnsureOpened();
            // Only one result set exists.
            return false;
        }

        /// <summary>
        /// Each call consumes one line; at end of stream it returns false and leaves the previous
        /// line's fields in place. An empty line yields one empty field.
        /// </summary>
        public override bool Read() {
            EnsureOpened();
            string line = reader.ReadLine();
            if (line == null) {
                return false;
            }
            if (isTabSeparator) {
                fields = line.Split('\t');
            } else {
                fields = line.Split(',');
            }
            return true;
        }

        public override int RecordsAffected {
            // Fixed at 0 and not checked against Close.
            get { return 0; }
        }

        public override object this[string name] {
            get {
                EnsureOpened();
                // Resolves the name through the header map, so unknown names throw before any
                // value is read.
                int index = GetOrdinal(name);
                return GetValue(index);
            }
        }

        public override object this[int ordinal] {
            get {
                EnsureOpened();
                return GetValue(ordinal);
            }
        }
    }
}
