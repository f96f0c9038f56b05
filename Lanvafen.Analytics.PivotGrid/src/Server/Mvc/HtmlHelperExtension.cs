using System.Web.Mvc;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    /// <summary>
    /// Entry point: each call wraps the page's HtmlHelper in a new LanvafenHtmlHelper.
    /// </summary>
    public static class HtmlHelperExtension
    {
        public static LanvafenHtmlHelper LanvafenAnalytics(this HtmlHelper htmlHelper)
        {
            return new LanvafenHtmlHelper(htmlHelper);
        }
    }
}
