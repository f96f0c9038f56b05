/*
 * A site in an orderable layout, drawn through a TranslateTransform whose X or Y is bound to
 * RenderOffset. The binding subtracts DefinitionOffset from RenderOffset. An owned MoveAnimation
 * watches the site's Offset and moves RenderOffset toward it, either over time or at once when
 * animation is disabled. Disposal can be deferred with QueryDispose until a running animation
 * reports completion, and CancelDisposing can withdraw that request. Static helpers insert the
 * site transform into an element's existing RenderTransform and remove it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace garsaNex.Behaviors.OrderableBehavior
{
    public abstract class BaseSite : ElementSite, IDisposable
    {
        /// <summary>
        /// Whether a header is set alone decides CanChangeOrder; Dispose clears the site attached
        /// property from it.
        /// </summary>
        public UIElement DragHeader;

        /// <summary>
        /// A transform to be applied to visual element of the order
        /// </summary>
        public TranslateTransform SiteRenderTransform;

        private readonly MoveAnimation animation;
        private bool isAnimationEnabled;

        private double renderOffset;

        public abstract double DefinitionOffset { get; }

        /// <summary>
        /// The animation is created before IsAnimationEnabled is assigned, because the setter reads
        /// it. Only the axis matching the orientation is bound, so the other axis stays at zero.
        /// </summary>
        protected BaseSite(double offset, double size, Orientation orientation, OrderAdvisor advisor) : base(offset, size, orientation, advisor)
        {
            animation = new MoveAnimation(this);
            IsAnimationEnabled = true;

            SiteRenderTransform = new TranslateTransform();
            var binding = new OffsetConverter(this);
            BindingOperations.SetBinding(SiteRenderTransform, orientation == Orientation.Horizontal ? TranslateTransform.XProperty : TranslateTransform.YProperty,
                                         new Binding("RenderOffset") { Source = this, Converter = binding });
            // Starting RenderOffset at Offset raises the change notification, so the transform
            // begins at the site's logical position and not mid-animation.
            RenderOffset = Offset;
        }

        public override bool CanChangeOrder { get { return DragHeader != null; } }

        public bool DisposeQueried { get; private set; }

        public bool IsAnimationEnabled
        {
            get
            {
                return isAnimationEnabled;
            }
            set
            {
                // Turning animation off halts a running storyboard. The element keeps its
                // intermediate position instead of jumping. Turning it on has no immediate effect
                // and only affects later Offset changes.
                isAnimationEnabled = value;
                if (IsAnimationEnabled || animation == null || !animation.IsAnimated)
                    return;

                animation.StopAnimation();
            }
        }

        public double RenderOffset
        {
            get
            {
                return renderOffset;
            }
            // Notifies even when the value is unchanged, so the bound transform is always
            // re-evaluated.
            set
            {
                renderOffset = value;
                OnRenderOffsetChanged();
            }
        }

        public bool IsAnimated { get { return animation.IsAnimated; } }

        /// <summary>
        /// Does nothing unless a dispose was queried. Otherwise it detaches the pending Dispose
        /// from the animation's Completed event.
        /// </summary>
        public void CancelDisposing()
        {
            if (!DisposeQueried)
                return;

            animation.Completed -= OnAnimationOnCompleted;
            DisposeQueried = false;
        }

        public static void LoadProperties(UIElement element)
        { }

        /// <summary>
        /// While an animation runs, Dispose waits for Completed so the element finishes moving.
        /// With no animation running, it disposes at once.
        /// </summary>
        public void QueryDispose()
        {
            DisposeQueried = true;
            if (animation.IsAnimated)
            {
                animation.Completed += OnAnimationOnCompleted;
            }
            else
                Dispose();
        }

        /// <summary>
        /// Re-raises the notification without changing the value. The converter then reads
        /// DefinitionOffset again, which picks up a changed DefinitionOffset.
        /// </summary>
        public void UpdateRenderOffset()
        {
            OnRenderOffsetChanged();
        }

        protected virtual void OnRenderOffsetChanged()
        {
            OnPropertyChanged("RenderOffset");
        }

        private void OnAnimationOnCompleted(object sender, EventArgs args)
        {
            Dispose();
        }

        /// <summary>
        /// Stops the animation and unhooks it from the site before releasing the header's site
        /// property.
        /// </summary>
        public virtual void Dispose()
        {
            animation.Dispose();
            if (DragHeader == null)
                return;
            DragHeader.ClearValue(OrderableBehavior.SiteProperty);
            LoadProperties(DragHeader);
        }

        /// <summary>
        /// Handles three cases. An existing TransformGroup gets the site transform appended. A null
        /// transform is replaced by the site transform. Any other transform is wrapped with it in a
        /// new group, existing transform first.
        /// </summary>
        public static void AddSiteRenderTransform(UIElement element, Transform siteRenderTransform)
        {
            var transformGroup = element.RenderTransform as TransformGroup;
            if (transformGroup != null)
                transformGroup.Children.Add(siteRenderTransform);
            else if (element.RenderTransform == null)
                element.RenderTransform = siteRenderTransform;
            else
                element.RenderTransform = new TransformGroup { Children = new TransformCollection { element.RenderTransform, siteRenderTransform } };
        }

        /// <summary>
        /// Reverses AddSiteRenderTransform. For example, a ScaleTransform plus a site transform
        /// forms a two-child group; removing the site transform leaves one child, and the element
        /// gets back the bare ScaleTransform. A lone transform that is not this one is left alone.
        /// </summary>
        public static void RemoveSiteRenderTransform(UIElement element, Transform siteRenderTransform)
        {
            var transformGroup = element.RenderTransform as TransformGroup;
            if (transformGroup != null)
            {
                transformGroup.Children.Remove(siteRenderTransform);
                if (transformGroup.Children.Count == 1)
                    element.RenderTransform = transformGroup.Children[0];
            }
            else if (element.RenderTransform == siteRenderTransform)
                element.RenderTransform = null;
        }

        /// <summary>
        /// Called by MoveAnimation each time its current storyboard is set or cleared.
        /// </summary>
        protected internal virtual void OnIsAnimatedChanged()
        {
        }

        /// <summary>
        /// One-way only; ConvertBack throws.
        /// </summary>
        private class OffsetConverter : IValueConverter
        {
            private readonly BaseSite site;

            public OffsetConverter(BaseSite site)
            {
                this.site = site;
            }

            #region IValueConverter Members

            /// <summary>
            /// Returns RenderOffset minus DefinitionOffset. For example, a DefinitionOffset of 100
            /// and a RenderOffset of 130 give a translation of 30, and equal values give 0.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var definitionOffset = site.DefinitionOffset;
                return -(definitionOffset - (double)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
