using System;
using System.Collections.Generic;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Keeps released objects for reuse: GetObject hands out a released one before it makes a new one.
    /// </summary>
    public class ObjectPool<T>
    {
        private readonly Func<T> _create;
        private readonly Stack<T> _free = new Stack<T>();

        public ObjectPool(Func<T> create)
        {
            _create = create;
        }

        public T GetObject()
        {
            return _free.Count > 0 ? _free.Pop() : _create();
        }

        public void Release(T item)
        {
            _free.Push(item);
        }
    }
}
