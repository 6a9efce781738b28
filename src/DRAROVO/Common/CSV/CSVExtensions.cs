using System;
using System.Collections.Generic;
using System.Data;

namespace DRAROVO.Common.CSV {
    public static class CSVExtensions {
        /// <summary>
        /// A DataTable is checked before IEnumerable, so tables are exported by column rather than
        /// by element.
        /// </summary>
        public static void Write(this CSV csv, Object objToExport, string filePath) {
            ICSVAdaptor adpt;

            if (objToExport is DataTable) {
                adpt = csv.FromDataTable((DataTable)objToExport);
            } else if (objToExport is System.Collections.IEnumerable) {
                // The cast succeeds only for sequences of reference types; an IEnumerable of value
                // types, such as List<int>, throws InvalidCastException.
                adpt = csv.FromEnumerable<object>((System.Collections.Generic.IEnumerable<object>)objToExport);
            } else {
                // With T as object, no public properties are found, so the exported object has no
                // columns.
                adpt = csv.FromObject<object>(objToExport);
            }

            csv.Write(adpt, filePath, null, null);
        }
    }
}
