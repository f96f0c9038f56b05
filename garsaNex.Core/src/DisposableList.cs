using System;
using System.Collections.Generic;

namespace garsaNex.Core
{
    /// <summary>
    /// A list of disposables that are disposed, and dropped, together.
    /// </summary>
    public class DisposableList : List<IDisposable>, IDisposable
    {
        public void Dispose()
        {
            var items = ToArray();
            Clear();
            foreach (var item in items)
                item.Dispose();
        }
    }
}
