using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Layout and visual tree helpers. The host is the application's main window, WPF's counterpart of
    /// Silverlight's plug-in content: host coordinates are those of its client area.
    /// </summary>
    public static class UIHelper
    {
        static UIHelper()
        {
            // One class handler sees every window's size change; the main window's is passed on.
            System.Windows.EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.SizeChangedEvent,
                new SizeChangedEventHandler((sender, e) =>
                {
                    var handler = HostSizeChanged;
                    if (handler != null && sender == Host)
                        handler(sender, EventArgs.Empty);
                }));
        }

        /// <summary>
        /// Raised when the host changes its size.
        /// </summary>
        public static event EventHandler HostSizeChanged;

        public static bool IsInDesignMode
        {
            get { return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue; }
        }

        internal static Window Host
        {
            get { return Application.Current == null ? null : Application.Current.MainWindow; }
        }

        /// <summary>
        /// The host's client area in host coordinates; an empty box at the origin while there is no host.
        /// </summary>
        public static Rect GetHostBox()
        {
            // The window's single visual child fills its client area.
            var client = Host.VisualChildren().OfType<UIElement>().FirstOrDefault();
            return client == null ? new Rect() : new Rect(client.RenderSize);
        }

        /// <summary>
        /// The transform from the element's coordinates to the host's; the identity for a null element
        /// or one that is shown nowhere.
        /// </summary>
        public static GeneralTransform TransformToHost(UIElement element)
        {
            var host = Host;
            if (element == null || host == null || element == host)
                return Transform.Identity;
            if (host.IsAncestorOf(element))
                return element.TransformToAncestor(host);
            if (PresentationSource.FromVisual(element) == null || PresentationSource.FromVisual(host) == null)
                return Transform.Identity;
            // A popup's content has a window of its own: its offset to the host goes through the screen.
            var offset = host.PointFromScreen(element.PointToScreen(new Point()));
            return new TranslateTransform(offset.X, offset.Y);
        }

        public static Rect GetHostRelativeBox(UIElement element)
        {
            return TransformToHost(element).TransformBounds(new Rect(element.RenderSize));
        }

        /// <summary>
        /// The element's top-left corner in host coordinates.
        /// </summary>
        public static Point GetHostRelativeLocation(this UIElement element)
        {
            return GetHostRelativeBox(element).TopLeft;
        }

        public static Rect GetClientBox(this FrameworkElement element)
        {
            return new Rect(0, 0, element.ActualWidth, element.ActualHeight);
        }

        public static Size GetActualSize(this FrameworkElement element)
        {
            return new Size(element.ActualWidth, element.ActualHeight);
        }

        /// <summary>
        /// Whether a point in the element's own coordinates lies within its rendered box.
        /// </summary>
        public static bool IsMouseOver(this UIElement element, Point position)
        {
            return new Rect(element.RenderSize).Contains(position);
        }

        /// <summary>
        /// The dictionary, then each merged dictionary with its own merged ones, depth first.
        /// </summary>
        public static IEnumerable<ResourceDictionary> EnumerateDictionaries(ResourceDictionary dictionary)
        {
            yield return dictionary;
            foreach (var merged in dictionary.MergedDictionaries)
            {
                foreach (var nested in EnumerateDictionaries(merged))
                    yield return nested;
            }
        }

        /// <summary>
        /// Runs the action once, after the element's next layout pass.
        /// </summary>
        public static void InvokeOnLayoutUpdate(this FrameworkElement element, Action action)
        {
            element.InvokeOnLayoutUpdateUntil(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Runs the action after each layout pass until it returns true.
        /// </summary>
        public static void InvokeOnLayoutUpdateUntil(this FrameworkElement element, Func<bool> action)
        {
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                if (action())
                    element.LayoutUpdated -= handler;
            };
            element.LayoutUpdated += handler;
        }

        /// <summary>
        /// Empty for null and for objects that are not visuals.
        /// </summary>
        public static IEnumerable<DependencyObject> VisualChildren(this DependencyObject element)
        {
            if (!(element is Visual || element is Visual3D))
                yield break;
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(element, i);
        }

        /// <summary>
        /// The parents up to the root. Content elements that are not visuals (a Run in a TextBlock)
        /// reach the tree through their logical parent.
        /// </summary>
        public static IEnumerable<DependencyObject> VisualAncestors(this DependencyObject element)
        {
            return element == null ? Enumerable.Empty<DependencyObject>() : VisualAncestorsAndSelf(GetParent(element));
        }

        public static IEnumerable<DependencyObject> VisualAncestorsAndSelf(this DependencyObject element)
        {
            for (var current = element; current != null; current = GetParent(current))
                yield return current;
        }

        /// <summary>
        /// True for the ancestor itself too.
        /// </summary>
        public static bool IsVisualDescendantOf(this DependencyObject element, DependencyObject ancestor)
        {
            return element.VisualAncestorsAndSelf().Contains(ancestor);
        }

        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.VisualAncestors().OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The elements of the subtree under a host point, as Silverlight's
        /// VisualTreeHelper.FindElementsInHostCoordinates lists them: the topmost hit and its
        /// ancestors first, the subtree itself last. Empty for a null subtree.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var hits = new List<UIElement>();
            var toSubtree = subtree == null ? null : TransformToHost(subtree).Inverse;
            if (toSubtree == null)
                return hits;
            var isHit = false;
            VisualTreeHelper.HitTest(subtree, null, result =>
            {
                isHit = true;
                hits.AddRange(result.VisualHit.VisualAncestorsAndSelf().TakeWhile(v => v != subtree).OfType<UIElement>().Except(hits).ToList());
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(toSubtree.Transform(intersectingPoint)));
            if (isHit)
                hits.Add(subtree);
            return hits;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        }
    }
}
