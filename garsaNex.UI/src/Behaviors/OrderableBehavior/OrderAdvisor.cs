/*
 * Abstract strategy that the ordering behavior consults to capture a panel's children as an
 * ordered list of sites, find their panel, commit the reordered list, report a total size, and
 * react to being attached to or detached from an element.
 */
namespace garsaNex.Behaviors.OrderableBehavior
{
    #region

    using System.Collections.Generic;
    using System.Windows;
    using garsaNex.XamlCore;

    #endregion

    public abstract class OrderAdvisor
    {
        #region Methods

        public abstract List<ElementSite> CaptureOrderedSequence(UIElement source);

        public abstract UIElement GetParentPanel(UIElement source);

        public abstract void ReleaseOrderedSequence(UIElement source, List<ElementSite> elements);

        #endregion

        #region Public Methods and Operators

        public abstract void OnDettached(DependencyObject depObj);

        public abstract void OnAttached(DependencyObject depObj);

        #endregion

        public abstract double MaxSize { get; }
    }
}
