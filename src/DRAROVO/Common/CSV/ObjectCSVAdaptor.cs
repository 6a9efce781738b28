/*
 * Adapts a single object to ICSVAdaptor as exactly one row, with one column per public instance
 * property of T that CSV.IsPrimitiveType accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DRAROVO.Common.CSV {
    public class ObjectCSVAdaptor<T> : ICSVAdaptor {
        T obj;
        PropertyInfo[] props;

        public ObjectCSVAdaptor(T obj) {
            this.obj = obj;
            // Uses the declared type T, not obj's runtime type, so GetColumns and GetData line up
            // by property order.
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
        /// If obj is null, reading an instance property throws TargetException once the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<object[]> GetData() {
            List<object> list = new List<object>();
            foreach (var prop in this.props) {
                var val = prop.GetValue(this.obj, null);
                list.Add(val);
            }
            yield return list.ToArray();
        }

        #endregion
    }
}
