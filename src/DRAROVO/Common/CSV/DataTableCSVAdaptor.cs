/*
 * Adapts a DataTable to ICSVAdaptor: column names come from the table's columns in order, and each
 * row becomes an object array in that same column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace DRAROVO.Common.CSV {
    public class DataTableCSVAdaptor : ICSVAdaptor {
        DataTable table;

        public DataTableCSVAdaptor(DataTable table) {
            this.table = table;
        }

        #region IDisposable Members

        public void Dispose() {
        }

        #endregion

        #region ICSVAdaptor Members

        public string[] GetColumns() {
            List<string> cols = new List<string>();
            foreach (DataColumn c in this.table.Columns) {
                cols.Add(c.ColumnName);
            }
            return cols.ToArray();
        }

        /// <summary>
        /// Rows are yielded lazily, so the table is read when the sequence is enumerated rather
        /// than when GetData is called; DBNull values pass through unchanged.
        /// </summary>
        public IEnumerable<object[]> GetData() {
            foreach (DataRow row in this.table.Rows) {
                List<object> list = new List<object>();
                foreach (DataColumn col in this.table.Columns) {
                    var val = row[col];
                    list.Add(val);
                }
                yield return list.ToArray();
            }
        }

        #endregion
    }
}
