/*
 * Declares a tabular source: column names plus rows as object arrays.
 */
using System;
using System.Collections.Generic;

namespace DRAROVO.Common.CSV {
    public interface ICSVAdaptor : IDisposable {
        string[] GetColumns();
        IEnumerable<object[]> GetData();
    }
}
