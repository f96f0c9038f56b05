using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace garsaNex.XamlCore.Extensions
{
    /// <summary>
    /// Silverlight's Style, FrameworkTemplate and ResourceDictionary were DependencyObjects; WPF's are not.
    /// Each such object gets a DependencyObject here that holds its attached values, so they keep their
    /// metadata defaults and change callbacks. A callback's sender is then that store: GetOwner gives the
    /// object it stands for.
    /// </summary>
    public static class AttachedValueStore
    {
        private static readonly ConditionalWeakTable<object, Store> stores = new ConditionalWeakTable<object, Store>();

        /// <summary>
        /// The DependencyObject that holds the owner's attached values: the owner itself when it is one.
        /// </summary>
        public static DependencyObject Of(object owner)
        {
            return owner as DependencyObject ?? stores.GetValue(owner, o => new Store(o));
        }

        /// <summary>
        /// The object whose store sent a change callback; any other sender is returned as it is.
        /// </summary>
        public static object GetOwner(DependencyObject sender)
        {
            var store = sender as Store;
            return store != null ? store.Owner : sender;
        }

        public static object GetValue(this DispatcherObject owner, DependencyProperty dp)
        {
            return Of(owner).GetValue(dp);
        }

        public static void SetValue(this DispatcherObject owner, DependencyProperty dp, object value)
        {
            Of(owner).SetValue(dp, value);
        }

        public static T GetValue<T>(this DispatcherObject owner, DependencyProperty dp)
        {
            return (T)Of(owner).GetValue(dp);
        }

        public static T GetValueOrCreate<T>(this DispatcherObject owner, DependencyProperty dp, Func<T> factoryMethod) where T : class
        {
            return Of(owner).GetValueOrCreate(dp, factoryMethod);
        }

        public static object GetValue(this ResourceDictionary owner, DependencyProperty dp)
        {
            return Of(owner).GetValue(dp);
        }

        public static void SetValue(this ResourceDictionary owner, DependencyProperty dp, object value)
        {
            Of(owner).SetValue(dp, value);
        }

        private sealed class Store : DependencyObject
        {
            public Store(object owner)
            {
                Owner = owner;
            }

            public object Owner { get; private set; }
        }
    }
}
