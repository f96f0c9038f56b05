/*
 * Adds drag-to-reorder to elements. Setting DragHeader on an element assigns
 * ElementSiteLayoutManager to it and subscribes it to DraggableBehavior's start, move and complete
 * events. On drag start, an advisor is looked up on the header or its visual parent and captures
 * the sibling sites into static fields. Each move hit-tests the mouse against those sites, swaps
 * the dragged site with the one under the pointer and re-lays the others, keeping enough state to
 * undo the last swap. Drag completion, or detaching the header mid-drag, hands the final sequence
 * to the advisor's ReleaseOrderedSequence and clears the shared state. Because the state is
 * static, it describes a single reordering at a time.
 */
namespace garsaNex.Behaviors.OrderableBehavior
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using garsaNex.Behaviors.DraggableBehavior;
    using garsaNex.Core.Extensions;
    using garsaNex.XamlCore;
    using garsaNex.XamlCore.EventCore;
    using garsaNex.XamlCore.Input;
    using garsaNex.XamlCore.PropertyCore;
    using RoutedEventArgs = garsaNex.XamlCore.EventCore.RoutedEventArgs;

    #endregion

    public static class OrderableBehavior
    {
        #region Static Fields

        public static readonly DependencyProperty DragHeaderProperty = DependencyPropertyManager.RegisterAttached(
            "DragHeader", 
            typeof(UIElement), 
            typeof(OrderableBehavior), 
            new PropertyMetadata(null, OnDragHeaderPropertyChanged));

        public static readonly DependencyProperty AdvisorProperty = DependencyPropertyManager.RegisterAttached(
            "Advisor", 
            typeof(OrderAdvisor), 
            typeof(OrderableBehavior), 
            new PropertyMetadata(null, OnAdvisorPropertyChanged));

        public static readonly DependencyProperty IsAnimatedProperty = DependencyPropertyManager.RegisterAttached(
            "IsAnimated", 
            typeof(bool), 
            typeof(OrderableBehavior), 
            new PropertyMetadata(false));

        private static readonly DependencyPropertyKey IsOrderedPropertyKey = 
            DependencyPropertyManager.RegisterAttachedReadOnly(
                "IsOrdered", 
                typeof(bool), 
                typeof(OrderableBehavior), 
                new ReadOnlyPropertyMetadata(false));

        public static readonly DependencyProperty IsOrderedProperty = IsOrderedPropertyKey.DependencyProperty;

        public static readonly DependencyProperty OrderIndexProperty = DependencyPropertyManager.RegisterAttached(
            "OrderIndex", 
            typeof(int?), 
            typeof(OrderableBehavior), 
            new PropertyMetadata(null));

        public static readonly DependencyProperty SiteProperty = DependencyPropertyManager.RegisterAttached(
            "Site", 
            typeof(ElementSite), 
            typeof(OrderableBehavior), 
            new PropertyMetadata(null));

        /// <summary>
        /// Advisor of the reordering in progress. It is null outside a reordering, and OnDragMove
        /// and OnDragComplete then ignore their events.
        /// </summary>
        private static OrderAdvisor advisor;

        /// <summary>
        /// Header that started the current reordering. Unsubscribe compares against it to finish a
        /// reordering whose header is being detached.
        /// </summary>
        private static UIElement draggedHeader;

        /// <summary>
        /// Sites captured at drag start, in display order. Swaps reorder this list in place, and it
        /// is handed back to the advisor at the end.
        /// </summary>
        private static List<ElementSite> elements;

        /// <summary>
        /// Slot the target site moved into after the last swap. While the mouse stays inside it,
        /// moves are ignored, so the dragged site does not immediately swap again with the same
        /// target.
        /// </summary>
        private static ElementSite mouseLockSite;

        /// <summary>
        /// Pair of sites (target, dragged) from the last swap. Swapping them again undoes that
        /// swap.
        /// </summary>
        private static Tuple<ElementSite, ElementSite> returnSiteData;

        /// <summary>
        /// Slot the dragged site occupied before the last swap. Moving the mouse back into it
        /// undoes that swap.
        /// </summary>
        private static ElementSite returnSite;

        #endregion

        #region Methods

        /// <summary>
        /// Sums the sizes of all sites listed before `element`. For sizes 30, 50 and 20, the third
        /// site gets 80. If `element` is not in the list, TakeWhile keeps every site, so the result
        /// is the total size.
        /// </summary>
        public static double CalcElementOffset(List<ElementSite> elementSites, ElementSite element)
        {
            return elementSites.TakeWhile(c => c != element).Sum(c => c.Size);
        }

        public static OrderAdvisor GetAdvisor(DependencyObject depObj)
        {
            return (OrderAdvisor)depObj.GetValue(AdvisorProperty);
        }

        public static UIElement GetDragHeader(DependencyObject depObj)
        {
            return (UIElement)depObj.GetValue(DragHeaderProperty);
        }

        public static bool GetIsAnimated(UIElement element)
        {
            return (bool)element.GetValue(IsAnimatedProperty);
        }

        public static bool GetIsOrdered(UIElement element)
        {
            return (bool)element.GetValue(IsOrderedProperty);
        }

        public static int? GetOrderIndex(UIElement element)
        {
            return (int?)element.GetValue(OrderIndexProperty);
        }

        public static ElementSite GetSite(DependencyObject depObj)
        {
            return (ElementSite)depObj.GetValue(SiteProperty);
        }

        public static void SetAdvisor(DependencyObject depObj, OrderAdvisor value)
        {
            depObj.SetValue(AdvisorProperty, value);
        }

        public static void SetDragHeader(DependencyObject depObj, UIElement value)
        {
            depObj.SetValue(DragHeaderProperty, value);
        }

        public static void SetOrderIndex(UIElement element, int? value)
        {
            element.SetValue(OrderIndexProperty, value);
        }

        public static void SetSite(DependencyObject depObj, ElementSite value)
        {
            depObj.SetValue(SiteProperty, value);
        }

        internal static void SetIsAnimated(UIElement element, bool value)
        {
            element.SetValue(IsAnimatedProperty, value);
        }

        /// <summary>
        /// Lays the sites end to end in list order. The `except` site keeps its current offset but
        /// its size is still added, so the others leave a gap for it. For sizes 30, 50 and 20 with
        /// the middle one excepted, the others get offsets 0 and 80.
        /// </summary>
        private static void ArrangeElements(ElementSite except)
        {
            double offset = 0d;
            foreach (var element in elements)
            {
                if (element != except)
                {
                    element.Offset = offset;
                }

                offset += element.Size;
            }
        }

        /// <summary>
        /// Clears the drag state and commits the order. The advisor still has to be set here, which
        /// callers ensure. The list is passed to ReleaseOrderedSequence before the field is nulled.
        /// </summary>
        private static void FinalizeOrdering(UIElement element)
        {
            draggedHeader = null;
            returnSite = null;
            mouseLockSite = null;
            advisor.ReleaseOrderedSequence(element, elements);
            elements = null;
            advisor = null;
        }

        /// <summary>
        /// Snapshot of a site's slot at its current list position, with the same size, orientation
        /// and advisor. It serves as a fixed hit area after the list changes again.
        /// </summary>
        private static ElementSite GetArrangedElement(ElementSite element)
        {
            return new ElementSite(
                CalcElementOffset(elements, element), 
                element.Size, 
                element.Orientation, 
                element.Advisor);
        }

        /// <summary>
        /// Lets an advisor hook or unhook the element it is set on. The old advisor is detached
        /// before the new one is attached.
        /// </summary>
        private static void OnAdvisorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oAdvisor = (OrderAdvisor)e.OldValue;
            var nAdvisor = (OrderAdvisor)e.NewValue;

            if (oAdvisor != null)
            {
                oAdvisor.OnDettached(d);
            }

            if (nAdvisor != null)
            {
                nAdvisor.OnAttached(d);
            }
        }

        private static void OnDragComplete(object sender, RoutedEventArgs e)
        {
            // A null advisor means no advisor was found at drag start, or the reordering was
            // already finalized by Unsubscribe.
            if (advisor == null)
            {
                return;
            }

            var uiElement = (UIElement)sender;
            SetIsOrdered(uiElement, false);
            FinalizeOrdering(uiElement);
        }

        /// <summary>
        /// Moving DragHeader to another element moves the drag subscriptions with it.
        /// </summary>
        private static void OnDragHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oHeader = (UIElement)e.OldValue;
            var nHeader = (UIElement)e.NewValue;

            if (oHeader != null)
            {
                Unsubscribe(oHeader);
            }

            if (nHeader != null)
            {
                Subscribe(nHeader);
            }
        }

        /// <summary>
        /// The order of checks matters. Undoing the last swap comes first, then the lock that
        /// suppresses re-swapping, then the search for a new target.
        /// </summary>
        private static void OnDragMove(object sender, DragMoveRoutedEventArgs dragMoveRoutedEventArgs)
        {
            if (advisor == null)
            {
                return;
            }

            var uiElement = (UIElement)sender;
            var site = GetSite(uiElement);
            // The mouse position is taken relative to the advisor's panel, the same space the site
            // offsets are measured in.
            var mPos = Mouse.GetPosition(advisor.GetParentPanel(uiElement));

            // The mouse is back over the dragged site's pre-swap slot, so the last swap is undone
            // and both the lock and the return slot are cleared.
            if (returnSite != null && returnSite.Contains(mPos))
            {
                elements.Swap(returnSiteData.Item1, returnSiteData.Item2);
                ArrangeElements(site);
                mouseLockSite = null;
                returnSite = null;
                return;
            }

            if (mouseLockSite != null && mouseLockSite.Contains(mPos))
            {
                return;
            }

            mouseLockSite = null;
            // Only sites other than the dragged one are considered. SingleOrDefault throws if more
            // than one of them contains the point.
            var targetSite = elements.SingleOrDefault(e => e != site && e.Contains(mPos));
            // Sites with CanChangeOrder false never trade places.
            if (targetSite == null || !targetSite.CanChangeOrder)
            {
                return;
            }

            // Taken before the swap, so returnSite holds the dragged site's old slot.
            returnSite = GetArrangedElement(site);
            returnSiteData = new Tuple<ElementSite, ElementSite>(targetSite, site);
            elements.Swap(site, targetSite);
            ArrangeElements(site);
            // Taken after re-arranging, so the lock covers the target's new slot.
            mouseLockSite = GetArrangedElement(targetSite);
        }

        private static void OnDragStart(object sender, RoutedEventArgs e)
        {
            var uiElement = (UIElement)sender;
            // The advisor may be set on the header itself or on its direct visual parent.
            advisor = GetAdvisor(uiElement) ?? GetAdvisor(VisualTreeHelper.GetParent(uiElement));

            if (advisor == null)
            {
                return;
            }

            draggedHeader = uiElement;
            SetIsOrdered(draggedHeader, true);
            elements = advisor.CaptureOrderedSequence(uiElement);
            // Records the header's start position for DraggableBehavior, read through the layout
            // manager that Subscribe assigned.
            DraggableBehavior.ElementOrigin = LayoutManager.GetManager(uiElement).GetPosition(uiElement);
        }

        private static void SetIsOrdered(UIElement element, bool value)
        {
            element.SetValue(IsOrderedPropertyKey, value);
        }

        /// <summary>
        /// Assigns ElementSiteLayoutManager so that OnDragStart can read the element's position
        /// through it.
        /// </summary>
        private static void Subscribe(UIElement element)
        {
            LayoutManager.SetManager(element, ElementSiteLayoutManager.Instance);
            DraggableBehavior.AddDragStartHandler(element, OnDragStart);
            DraggableBehavior.AddDragMoveHandler(element, OnDragMove);
            DraggableBehavior.AddDragCompleteHandler(element, OnDragComplete);
        }

        private static void Unsubscribe(UIElement element)
        {
            // If the header being detached is mid-drag, the reordering is committed first so the
            // static state no longer refers to it.
            if (ReferenceEquals(element, draggedHeader))
            {
                FinalizeOrdering(element);
            }

            DraggableBehavior.RemoveDragStartHandler(element, OnDragStart);
            DraggableBehavior.RemoveDragMoveHandler(element, OnDragMove);
            DraggableBehavior.RemoveDragCompleteHandler(element, OnDragComplete);
            element.ClearValue(LayoutManager.ManagerProperty);
        }

        #endregion
    }
}
