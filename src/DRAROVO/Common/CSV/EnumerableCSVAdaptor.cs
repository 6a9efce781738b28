/*
 * Adapts a sequence of T to ICSVAdaptor, with one column per public instance property of T that
 * CSV.IsPrimitiveType accepts and one row per element, values taken by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DRAROVO.Common.CSV {
    public class EnumerableCSVAdaptor<T> : ICSVAdaptor {
        IEnumerable<T> coll;
        PropertyInfo[] props;

        public EnumerableCSVAdaptor(IEnumerable<T> coll) {
            this.coll = coll;
            // Properties are picked once from the declared type T, so properties found only on
            // derived element types are not exported; column order follows GetProperties.
            props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(prop => CSV.IsPrimitiveType(prop.PropertyType))
                .ToArray();
        }

        #region IDisposable Members

        public void Dispose() {
        }

        #endregion

        #region ICSVAdaptor Members

        public string[] GetColumns() {
            return props.Select(p => p.Name)
                .ToArray();
        }

        /// <summary>
        /// Rows are produced lazily as the sequence is enumerated, so changes to the source before
        /// that point show up in the output.
        /// </summary>
        public IEnumerable<object[]> GetData() {
            foreach (var obj in this.coll) {
                List<object> list = new List<object>();
                foreach (var prop in this.props) {
                    var val = prop.GetValue(obj, null);
                    list.Add(val);
                }
                yield return list.ToArray();
            }
        }

        #endregion
    }
}
