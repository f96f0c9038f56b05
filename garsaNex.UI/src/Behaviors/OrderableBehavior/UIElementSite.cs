/*
 * Ties a site in the ordering sequence to a real element. Construction registers the site as Site
 * on the element and, if there is one, on the element's drag header, which lets the header's drag
 * handlers and the advisor find it. Only when a header exists does it add its render transform to
 * the element. Dispose removes that transform. DefinitionOffset is not computed here; the advisor
 * assigns it through SetDefinitionOffset.
 */
namespace garsaNex.Behaviors.OrderableBehavior
{
    #region

    using System.Windows;
    using System.Windows.Controls;

    #endregion

    public class UIElementSite : BaseSite
    {
        #region Fields

        private readonly UIElement element;

        private double definitionOffset;

        #endregion

        #region Constructors and Destructors

        public UIElementSite(UIElement element, double offset, double size, Orientation orientation, OrderAdvisor advisor)
            : base(offset, size, orientation, advisor)
        {
            this.element = element;
            OrderableBehavior.SetSite(element, this);
            DragHeader = OrderableBehavior.GetDragHeader(element);

            // Without a drag header, the site is registered only on the element and no render
            // transform is added.
            if (DragHeader == null)
            {
                return;
            }

            OrderableBehavior.SetSite(DragHeader, this);
            BaseSite.AddSiteRenderTransform(element, SiteRenderTransform);
        }

        #endregion

        #region Properties

        public override double DefinitionOffset
        {
            get
            {
                return definitionOffset;
            }
        }

        public UIElement Element
        {
            get
            {
                return element;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mirrors the site's IsAnimated onto the element's attached IsAnimated property so it can
        /// be read from the element.
        /// </summary>
        protected internal override void OnIsAnimatedChanged()
        {
            base.OnIsAnimatedChanged();
            OrderableBehavior.SetIsAnimated(element, IsAnimated);
        }

        /// <summary>
        /// Called by the advisor with offsets summed from layout slots.
        /// </summary>
        public void SetDefinitionOffset(double value)
        {
            definitionOffset = value;
        }

        #endregion

        public override void Dispose()
        {
            base.Dispose();
            BaseSite.RemoveSiteRenderTransform(element, SiteRenderTransform);
        }
    }
}
