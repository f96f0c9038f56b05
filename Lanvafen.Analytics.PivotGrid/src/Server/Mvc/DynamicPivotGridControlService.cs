/*
 * Renders the DynamicPivotGridWithAngular Razor view to an HTML string, with a
 * DynamicPivotGridAngularSettings object as its model. The constructor rejects missing settings or
 * an empty ControlId. GetHtml wraps the markup as MvcHtmlString so Razor writes it without
 * encoding it again.
 */
using System;
using System.IO;
using System.Web.Mvc;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridAngularSettings
    {
        /// <summary>
        /// Идентификатор контрола на стороне сервера и клиента
        /// </summary>
        public string ControlId { get; set; }
    }

    public class DynamicPivotGridControlWithAngular
    {
        /// <summary>
        /// Настройки для контрола
        /// </summary>
        private readonly DynamicPivotGridAngularSettings _settings;

        public DynamicPivotGridControlWithAngular(DynamicPivotGridAngularSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (string.IsNullOrEmpty(settings.ControlId))
            {
                throw new ArgumentNullException("settings.ControlId");
            }

            _settings = settings;
        }

        public MvcHtmlString GetHtml()
        {
            return MvcHtmlString.Create(GetView());
        }

        private string GetView()
        {
            var view = new DynamicPivotGridWithAngular();
            view.ViewData.Model = _settings;
            var writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            // The page writes into the StringWriter only between PushContext and PopContext.
            // Popping after Execute restores the page's context before the captured text is read.
            view.PushContext(new System.Web.WebPages.WebPageContext(), writer);
            view.Execute();
            view.PopContext();
            return writer.GetStringBuilder().ToString();
        }
    }
}
