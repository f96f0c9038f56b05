using System;
using System.Collections.Specialized;
using System.Windows;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Base of the setter, trigger and action collections. The data object, interactivity target and
    /// binding mode set on the collection reach every item, items added later included; sealing seals
    /// every item, and an item added to a sealed collection is sealed with it.
    /// </summary>
    public abstract class InteractivityCollection<T> : DependencyObjectCollection<T>, ISealable, IDisposable
        where T : DependencyObject, IInteractivityObject<T>
    {
        private DependencyObject dataObject;
        private DependencyObject interactivityTarget;
        private bool proxifyBindings;
        private bool isSealed;

        public DependencyObject DataObject
        {
            get { return dataObject; }
            set
            {
                dataObject = value;
                foreach (var item in this)
                    item.DataObject = value;
            }
        }

        public DependencyObject InteractivityTarget
        {
            get { return interactivityTarget; }
            set
            {
                interactivityTarget = value;
                foreach (var item in this)
                    item.InteractivityTarget = value;
            }
        }

        public bool ProxifyBindings
        {
            get { return proxifyBindings; }
            set
            {
                proxifyBindings = value;
                foreach (var item in this)
                    item.ProxifyBindings = value;
            }
        }

        bool ISealable.IsSealed
        {
            get { return isSealed; }
        }

        public void Seal()
        {
            isSealed = true;
            foreach (var item in this)
                item.Seal();
        }

        /// <summary>
        /// A new collection of the same type with a deep clone of each item; it is not sealed and has
        /// no data object or target.
        /// </summary>
        public InteractivityCollection<T> DeepClone()
        {
            var copy = (InteractivityCollection<T>)ReflexionUtilInt.CreateInstance(GetType());
            foreach (var item in this)
                copy.Add(item.DeepClone());
            return copy;
        }

        public void Dispose()
        {
            foreach (var item in this)
                item.Dispose();
        }

        protected virtual void OnItemAdded(T item)
        {
            item.DataObject = dataObject;
            item.InteractivityTarget = interactivityTarget;
            item.ProxifyBindings = proxifyBindings;
            if (isSealed)
                item.Seal();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                    OnItemAdded(item);
            }
            base.OnCollectionChanged(e);
        }
    }
}
