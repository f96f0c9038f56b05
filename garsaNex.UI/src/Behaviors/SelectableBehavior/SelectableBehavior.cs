using System.Collections.Generic;
using System.Windows;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.Behaviors.SelectableBehavior
{
    /// <summary>
    /// The IsSelected flag that a SelectionScope keeps on its selected object, and the scopes shared
    /// by key (SelectionScopeExtension).
    /// </summary>
    public static class SelectableBehavior
    {
        private static readonly DependencyPropertyKey IsSelectedPropertyKey =
            DependencyPropertyManager.RegisterAttachedReadOnly("IsSelected", typeof(bool), typeof(SelectableBehavior), new ReadOnlyPropertyMetadata(false));

        public static readonly DependencyProperty IsSelectedProperty = IsSelectedPropertyKey.DependencyProperty;

        private static readonly Dictionary<object, SelectionScope> scopesByKey = new Dictionary<object, SelectionScope>();

        public static bool GetIsSelected(DependencyObject depObj)
        {
            return (bool)depObj.GetValue(IsSelectedProperty);
        }

        /// <summary>
        /// Every use of the same key gets the same scope; the key must not be null.
        /// </summary>
        public static SelectionScope GetOrCreateSelectionScopeByKey(object key)
        {
            SelectionScope scope;
            if (!scopesByKey.TryGetValue(key, out scope))
            {
                scope = new SelectionScope();
                scopesByKey.Add(key, scope);
            }
            return scope;
        }

        internal static void SetIsSelectedInt(DependencyObject depObj, bool value)
        {
            depObj.SetValue(IsSelectedPropertyKey, value);
        }
    }
}
