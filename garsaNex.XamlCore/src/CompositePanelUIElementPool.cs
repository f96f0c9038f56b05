using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Reuses the children of a panel, kept apart by kind: an element is asked for by the id of its
    /// kind and only a released element of that id is handed out again. Released elements stay
    /// children of the panel (the panel gives them no room); Reset takes every element off the panel
    /// and destroys it.
    /// </summary>
    public class CompositePanelUIElementPool<T> where T : UIElement
    {
        private readonly Panel _panel;
        private readonly Func<int, T> _create;
        private readonly Action<T> _destroy;
        private readonly Dictionary<T, int> _ids = new Dictionary<T, int>();
        private readonly List<T> _busy = new List<T>();
        private readonly Dictionary<int, Stack<T>> _free = new Dictionary<int, Stack<T>>();

        /// <summary>
        /// create makes a new element of a kind (the pool adds it to the panel); destroy runs on
        /// each element as Reset takes it off the panel.
        /// </summary>
        public CompositePanelUIElementPool(Panel panel, Func<int, T> create, Action<T> destroy)
        {
            _panel = panel;
            _create = create;
            _destroy = destroy;
        }

        public T GetElement(int id)
        {
            Stack<T> free;
            T element;
            if (_free.TryGetValue(id, out free) && free.Count > 0)
            {
                element = free.Pop();
            }
            else
            {
                element = _create(id);
                _ids.Add(element, id);
                _panel.Children.Add(element);
            }
            _busy.Add(element);
            return element;
        }

        /// <summary>
        /// An element the pool did not hand out is ignored.
        /// </summary>
        public void ReleaseElement(T element)
        {
            if (!_busy.Remove(element))
                return;

            Stack<T> free;
            int id = _ids[element];
            if (!_free.TryGetValue(id, out free))
            {
                free = new Stack<T>();
                _free.Add(id, free);
            }
            free.Push(element);
        }

        public IEnumerable<T> BusyElements()
        {
            return _busy;
        }

        /// <summary>
        /// Removes every element, handed out or released, from the panel and destroys it.
        /// </summary>
        public void Reset()
        {
            foreach (T element in _ids.Keys.ToList())
            {
                _panel.Children.Remove(element);
                _destroy(element);
            }
            _ids.Clear();
            _busy.Clear();
            _free.Clear();
        }
    }
}
