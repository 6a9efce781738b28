/*
 * Reflection and serialization helpers: one copies an object's public property values into a
 * dictionary keyed by property name, the other rebuilds an object from Base64 text produced by
 * BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ComputerGuard.Common
{
    public class ObjectHelpers
    {
        public static Dictionary<string, object> ObjectToDictionary(object obj)
        {
            if (obj == null)
            {
                // A null object yields null, not an empty dictionary.
                return null;
            }

            Dictionary<string, object> dict = new Dictionary<string, object>();
            // GetProperties returns public properties only; each value is read through its getter.
            var propInfos = obj.GetType().GetProperties();
            foreach (var propInfo in propInfos)
            {
                var val = propInfo.GetValue(obj, new object[] { });
                dict.Add(propInfo.Name, val);
            }
            return dict;
        }

        public static object Deserialize(string str)
        {
            // The input must be Base64 text; FromBase64String throws FormatException on anything
            // else.
            byte[] bytes = Convert.FromBase64String(str);
            using (var memStream = new MemoryStream(bytes))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                object obj = formatter.Deserialize(memStream);
                return obj;
            }
        }
    }
}
