using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.Core
{
    /// <summary>
    /// Reuses the children of a panel: a released element is collapsed and kept as a child, and the
    /// next GetElement shows it again instead of creating one.
    /// </summary>
    public class PanelUIElementPool<T> where T : UIElement
    {
        private readonly Panel panel;
        private readonly Func<T> create;
        private readonly Action<T> release;
        private readonly List<T> busy = new List<T>();
        private readonly Stack<T> free = new Stack<T>();

        /// <summary>
        /// create makes a new element (the pool adds it to the panel); release runs on each element
        /// as it goes back to the pool.
        /// </summary>
        public PanelUIElementPool(Panel panel, Func<T> create, Action<T> release)
        {
            this.panel = panel;
            this.create = create;
            this.release = release;
        }

        public T GetElement()
        {
            T element;
            if (free.Count > 0)
            {
                element = free.Pop();
                element.Visibility = Visibility.Visible;
            }
            else
            {
                element = create();
                panel.Children.Add(element);
            }
            busy.Add(element);
            return element;
        }

        /// <summary>
        /// An element the pool did not hand out is ignored.
        /// </summary>
        public void ReleaseElement(T element)
        {
            if (!busy.Remove(element))
            {
                return;
            }
            element.Visibility = Visibility.Collapsed;
            release(element);
            free.Push(element);
        }

        public IEnumerable<T> BusyElements()
        {
            return busy;
        }

        /// <summary>
        /// Releases every element handed out.
        /// </summary>
        public void Reset()
        {
            foreach (var element in busy.ToArray())
            {
                ReleaseElement(element);
            }
        }
    }
}
