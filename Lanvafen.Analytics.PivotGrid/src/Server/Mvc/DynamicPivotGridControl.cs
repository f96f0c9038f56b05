/*
 * Validates pivot grid settings and renders the DynamicPivotGrid view into an HTML string that MVC
 * views can output directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridControl
    {
        readonly DynamicPivotGridSettings _settings;

        /// <summary>
        /// Id and ConnectionString are required; an empty string is rejected the same way as null.
        /// </summary>
        public DynamicPivotGridControl(DynamicPivotGridSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            if (string.IsNullOrEmpty(settings.Id))
                throw new ArgumentNullException("settings.Id");

            if (string.IsNullOrEmpty(settings.ConnectionString))
                throw new ArgumentNullException("settings.ConnectionString");

            _settings = settings;
        }

        public MvcHtmlString GetHtml()
        {
            return MvcHtmlString.Create(GetView());
        }

        private string GetView()
        {
            // Runs the view without the normal MVC view pipeline, setting the model on its
            // ViewData by hand.
            var defaultPage = new DynamicPivotGrid { ViewData = { Model = _settings } };
            var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
            // The context must be pushed before Execute so the view's writes go into stringWriter;
            // PopContext afterwards restores the previous context.
            defaultPage.PushContext(new WebPageContext(), stringWriter);
            defaultPage.Execute();
            defaultPage.PopContext();
            return stringWriter.GetStringBuilder().ToString();
        }
    }
}
