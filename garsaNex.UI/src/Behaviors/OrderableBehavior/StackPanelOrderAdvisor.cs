/*
 * Orders the children of a single-line panel along the attached Orientation.
 * CaptureOrderedSequence walks the children in child order or by OrderIndex, as OrderBehavior
 * selects. It measures each child from its layout slot, reuses or creates a UIElementSite at the
 * running offset, and records the total length as MaxSize. ReleaseOrderedSequence writes the new
 * sequence back either as redistributed OrderIndex values or by moving children. It then forces a
 * layout pass and resets every site's offsets from the new slots, asking each site to dispose. A
 * later capture can reclaim a site through GetCurrentSite. The dragged element's site has
 * animation turned off during capture and back on at release.
 */
namespace garsaNex.Behaviors.OrderableBehavior
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using garsaNex.Behaviors.DraggableBehavior;
    using garsaNex.XamlCore;

    #endregion

    public class StackPanelOrderAdvisor : OrderAdvisor
    {
        #region Static Fields

        /// <summary>
        /// Read from the panel to choose which slot dimension, width or height, is a child's size.
        /// Defaults to Horizontal.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyPropertyManager.RegisterAttached(
            "Orientation", 
            typeof(Orientation), 
            typeof(StackPanelOrderAdvisor), 
            new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Read from the panel. ChildPosition uses and rewrites the Children order; OrderIndex
        /// sorts by each child's OrderIndex and rewrites those values instead.
        /// </summary>
        public static readonly DependencyProperty OrderBehaviorProperty = DependencyPropertyManager.RegisterAttached(
            "OrderBehavior", 
            typeof(OrderBy), 
            typeof(StackPanelOrderAdvisor), 
            new PropertyMetadata(OrderBy.ChildPosition));

        /// <summary>
        /// Per-child sort key used in OrderIndex mode. A change invalidates the measure of the
        /// child's visual parent.
        /// </summary>
        public static readonly DependencyProperty OrderIndexProperty = DependencyPropertyManager.RegisterAttached(
            "OrderIndex", 
            typeof(int?), 
            typeof(StackPanelOrderAdvisor), 
            new PropertyMetadata(null, OnOrderIndexPropertyChanged));

        #endregion

        #region Fields

        /// <summary>
        /// Total length of the sequence from the last capture.
        /// </summary>
        private double maxSize;

        #endregion

        #region Properties

        public override double MaxSize
        {
            get
            {
                return maxSize;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cumulative offsets follow the chosen order. For slot lengths 40, 60 and 30, the sites
        /// get offsets 0, 40 and 100, and maxSize becomes 130.
        /// </summary>
        public override List<ElementSite> CaptureOrderedSequence(UIElement source)
        {
            var stackPanel = GetParentStackPanel(source);
            double offset = 0;
            var elements = new List<ElementSite>();
            var orientation = (Orientation)stackPanel.GetValue(OrientationProperty);
            // Nullable keys sort with nulls first, and ties keep the child order because LINQ's
            // OrderBy is stable.
            var orderedChildren = GetOrderBehavior(stackPanel) == OrderBy.ChildPosition
                                      ? stackPanel.Children.Cast<FrameworkElement>().ToList()
                                      : stackPanel.Children.Cast<FrameworkElement>().OrderBy(GetOrderIndex).ToList();

            foreach (var child in orderedChildren)
            {
                var slot = LayoutInformation.GetLayoutSlot(child);
                var size = orientation == Orientation.Horizontal ? slot.Width : slot.Height;

                // A site left from an earlier drag is reused, with its pending disposal cancelled.
                // Otherwise a new one is created at the running offset.
                var site = (UIElementSite)GetCurrentSite(child) ?? new UIElementSite(child, offset, size, orientation, this);
                // The definition offset is reset even for reused sites so it matches the captured
                // order.
                site.SetDefinitionOffset(offset);
                site.UpdateRenderOffset();
                elements.Add(site);
                offset += size;
            }

            maxSize = offset;

            var element = (UIElementSite)OrderableBehavior.GetSite(source);
            // The dragged element's site gets animation turned off here and turned back on in
            // ReleaseOrderedSequence.
            element.IsAnimationEnabled = false;

            return elements;
        }

        public static OrderBy GetOrderBehavior(UIElement element)
        {
            return (OrderBy)element.GetValue(OrderBehaviorProperty);
        }

        public static int? GetOrderIndex(UIElement element)
        {
            return (int?)element.GetValue(OrderIndexProperty);
        }

        public static Orientation GetOrientation(UIElement element)
        {
            return (Orientation)element.GetValue(OrientationProperty);
        }

        public override UIElement GetParentPanel(UIElement source)
        {
            return GetParentStackPanel(source);
        }

        public override void OnAttached(DependencyObject depObj)
        {
        }

        public override void OnDettached(DependencyObject depObj)
        {
        }

        public override void ReleaseOrderedSequence(UIElement source, List<ElementSite> elements)
        {
            var element = (UIElementSite)OrderableBehavior.GetSite(source);
            element.IsAnimationEnabled = true;
            // Places the dragged site at its final offset in the new sequence.
            element.Offset = OrderableBehavior.CalcElementOffset(elements, element);
            var stackPanel = GetParentStackPanel(source);
            var orientation = (Orientation)stackPanel.GetValue(OrientationProperty);

            if (stackPanel.IsItemsHost)
            {
                throw new Exception("refactoring");
            }

            if (GetOrderBehavior(stackPanel) == OrderBy.OrderIndex)
            {
                // Gathers the existing OrderIndex values in ascending order and assigns them to
                // children in the new sequence order, so the same set of values is redistributed.
                // For A=1, B=2, C=3 reordered to C, A, B, the result is C=1, A=2, B=3. The
                // sequence must cover every child.
                var orderIndices = stackPanel.Children.Cast<FrameworkElement>().OrderBy(GetOrderIndex).ToList().Select(GetOrderIndex).ToList();
                int i = 0;
                foreach (var uiElement in elements.Cast<UIElementSite>().Select(s => s.Element))
                {
                    SetOrderIndex(uiElement, orderIndices[i++]);
                }
            }
            else
            {
                // Child-position mode moves each child to its place in the new sequence, so the
                // panel's child order matches the sequence.
                for (int j = 0; j < elements.Count; j++)
                {
                    var uiChild = ((UIElementSite)elements[j]).Element;
                    stackPanel.Children.Remove(uiChild);
                    stackPanel.Children.Insert(j, uiChild);
                }
            }

            // Forces layout now so the slots read below reflect the new order.
            stackPanel.UpdateLayout();
            double offset = 0;

            // Rebuilds definition offsets from the fresh slots. QueryDispose lets each site be
            // released unless a later capture reclaims it.
            foreach (var site in elements.Cast<UIElementSite>())
            {
                var child = (FrameworkElement)site.Element;
                var slot = LayoutInformation.GetLayoutSlot(child);
                var size = orientation == Orientation.Horizontal ? slot.Width : slot.Height;
                site.SetDefinitionOffset(offset);
                site.UpdateRenderOffset();
                site.QueryDispose();
                offset += size;
            }
        }

        public static void SetOrderBehavior(UIElement element, OrderBy value)
        {
            element.SetValue(OrderBehaviorProperty, value);
        }

        public static void SetOrderIndex(UIElement element, int? value)
        {
            element.SetValue(OrderIndexProperty, value);
        }

        public static void SetOrientation(UIElement element, Orientation value)
        {
            element.SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Returns the element's existing site with its disposal cancelled. If that site belongs to
        /// the element currently being dragged, it is pinned to where it is rendered and animation
        /// is switched off, so it continues from its displayed position.
        /// </summary>
        private static ElementSite GetCurrentSite(UIElement element)
        {
            var elementSite = OrderableBehavior.GetSite(element) as UIElementSite;
            if (elementSite == null)
            {
                return null;
            }

            elementSite.CancelDisposing();
            if (ReferenceEquals(elementSite.DragHeader, DraggableBehavior.DraggedElement))
            {
                elementSite.Offset = elementSite.RenderOffset;
                elementSite.IsAnimationEnabled = false;
            }

            return elementSite;
        }

        /// <summary>
        /// Nearest Panel ancestor, of any Panel type, not only StackPanel.
        /// </summary>
        private static Panel GetParentStackPanel(UIElement element)
        {
            return element.FindVisualParent<Panel>();
        }

        private static void OnOrderIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = VisualTreeHelper.GetParent(d) as UIElement;
            if (element != null)
            {
                element.InvalidateMeasure();
            }
        }

        #endregion
    }
}
