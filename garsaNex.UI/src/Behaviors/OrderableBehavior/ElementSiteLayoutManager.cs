/*
 * Singleton layout manager that reads and writes an element's position through its orderable site.
 * Elements without a site read as (0,0), and writes to them are ignored. Size access throws
 * NotSupportedException.
 */
using System.Windows;
using System.Windows.Controls;
using garsaNex.Core;
using garsaNex.XamlCore;

namespace garsaNex.Behaviors.OrderableBehavior
{
    public class ElementSiteLayoutManager : LayoutManager
    {
        public static readonly ElementSiteLayoutManager Instance = new ElementSiteLayoutManager();

        private ElementSiteLayoutManager()
            : base(false)
        {
        }

        public override Point GetPosition(UIElement element)
        {
            var elementSite = OrderableBehavior.GetSite(element);
            if (elementSite != null)
                return elementSite.Position;
            return default(Point);
        }

        public override Size GetSize(UIElement element)
        {
            throw new System.NotSupportedException();
        }

        public override void SetPosition(UIElement element, Point value)
        {
            var site = OrderableBehavior.GetSite(element);
            if (site == null)
                return;

            // The free space is floored at 0, and the coordinate picked by orientation is clamped
            // into 0..remain while the other coordinate is kept. For example, MaxSize 500, Size
            // 120 and a requested 450 give 380.
            var remain = System.Math.Max(0, site.Advisor.MaxSize - site.Size);
            site.Position = value.ChangeSizePart(site.Orientation, value.GetSizePart(site.Orientation).MinMaxConstraint(0, remain));
        }

        public override void SetSize(UIElement element, Size value)
        {
            throw new System.NotSupportedException();
        }
    }
}
