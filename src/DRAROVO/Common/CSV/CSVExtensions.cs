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
                // T is the element type of the sequence's IEnumerable<T>, as in a typed call.
                Type itemType = objToExport.GetType().GetInterface("IEnumerable`1").GetGenericArguments()[0];
                adpt = (ICSVAdaptor)typeof(CSV).GetMethod("FromEnumerable").MakeGenericMethod(itemType).Invoke(csv, new[] { objToExport });
            } else {
                // T is the runtime type of the object, as in a typed call.
                adpt = (ICSVAdaptor)typeof(CSV).GetMethod("FromObject").MakeGenericMethod(objToExport.GetType()).Invoke(csv, new[] { objToExport });
            }

            csv.Write(adpt, filePath, null, null);
        }
    }
}
