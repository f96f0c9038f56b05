/*
 * Factory methods on the object that Html.LanvafenAnalytics() returns. The resource methods wrap
 * the tag strings from MvcResourceHelper, and the pivot-grid methods build a
 * DynamicPivotGridControl or DynamicPivotGridControlWithAngular from settings. The callback
 * overloads create a settings object, let the caller fill it, and only then construct the control,
 * so the control receives the filled values.
 */
using System;
using System.Web.Mvc;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    /// <summary>
    /// Exposed through Html.LanvafenAnalytics(); returns resource tags as MvcHtmlString so Razor
    /// does not encode them again.
    /// </summary>
    public class LanvafenHtmlHelper
    {
        internal HtmlHelper Html { get; private set; }

        public LanvafenHtmlHelper(HtmlHelper htmlHelper)
        {
            this.Html = htmlHelper;
        }

        public MvcHtmlString GetAllResources()
        {
            return MvcHtmlString.Create(MvcResourceHelper.GetAllResources());
        }

        public MvcHtmlString GetResources()
        {
            return MvcHtmlString.Create(MvcResourceHelper.GetResources());
        }

        public MvcHtmlString GetResourcesWithoutJQuery()
        {
            return MvcHtmlString.Create(MvcResourceHelper.GetResourcesWithoutJQuery());
        }

        public DynamicPivotGridControl DynamicPivotGrid(DynamicPivotGridSettings settings)
        {
            return new DynamicPivotGridControl(settings);
        }

        public DynamicPivotGridControlWithAngular DynamicPivotGridWithAngular(DynamicPivotGridAngularSettings settings)
        {
            return new DynamicPivotGridControlWithAngular(settings);
        }

        public DynamicPivotGridControlWithAngular DynamicPivotGridWithAngular(Action<DynamicPivotGridAngularSettings> method)
        {
            var settings = new DynamicPivotGridAngularSettings();
            method(settings);
            return new DynamicPivotGridControlWithAngular(settings);
        }

        /// <summary>
        /// The callback starts from Locale "en" and an empty page list that is created on first
        /// access, so it only needs to set what differs.
        /// </summary>
        public DynamicPivotGridControl DynamicPivotGrid(Action<DynamicPivotGridSettings> method)
        {
            var settings = new DynamicPivotGridSettings();
            method(settings);
            return new DynamicPivotGridControl(settings);
        }
    }
}
