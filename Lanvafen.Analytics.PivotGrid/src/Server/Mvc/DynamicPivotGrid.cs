/*
 * Renders the dynamic pivot grid as a compiled Razor page: a radio-button toolbar with one entry
 * per configured page, a container div, and a script that starts the lanvafenDynamicPivotGrid
 * jQuery plugin with values from the settings model. DynamicPivotGridControl runs Execute directly
 * to capture this output as a string.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    [PageVirtualPath("~/Mvc/DynamicPivotGrid.cshtml")]
    public class DynamicPivotGrid : WebViewPage<DynamicPivotGridSettings>
    {
        public override void Execute()
        {
            var id = Model.Id;
            var connectionString = Model.ConnectionString;
            var locale = Model.Locale;
            var defaultPageId = Model.DefaultPageId;
            var applicationUrl = Model.ApplicationUrl;
            var templatesPath = Model.TemplatesPath;
            var pages = Model.Pages.GetAllPages();

            WriteLiteral("\r\n\r\n\r\n\r\n\r\n");
            WriteLiteral("    <div class=\"dynamicPivotGridControlToolbar\">\r\n");
            foreach (var page in pages)
            {
                // Only the radio for the page whose id equals DefaultPageId starts checked.
                var checkedAttribute = page.Id == defaultPageId ? "checked" : string.Empty;
                WriteLiteral("                <div class=\"toolbarPage\"><input type=\"radio\" name=\"selectedPage\" onchange=\"onChangedPage('");
                // Write HTML-encodes plain values; only the values wrapped in HtmlString below are
                // written as they are.
                Write(page.Id);
                WriteLiteral("')\" ");
                Write(checkedAttribute);
                WriteLiteral("> ");
                Write(page.Caption);
                WriteLiteral("</div>\r\n");
            }
            WriteLiteral("\r\n    </div>\r\n");

            WriteLiteral("    <div id=\"");
            Write(id);
            // The script below selects this div by the same id; its height is fixed at 600px.
            WriteLiteral("\" style=\"height: 600px; width: 100%;\"></div>\r\n");

            WriteLiteral("\r\n<script type=\"text/javascript\">\r\n    $(document).ready(function () { onloadPivotGrid(); } );\r\n\r\n    var onloadPivotGrid = function () {\r\n\r\n        $('#");
            Write(id);
            WriteLiteral("').lanvafenDynamicPivotGrid({\r\n            connectionString: \"");
            Write(connectionString);
            WriteLiteral("\",\r\n            locale: \"");
            Write(locale);
            WriteLiteral("\",\r\n            applicationUrl: \"");
            Write(new HtmlString(applicationUrl));
            WriteLiteral("\",\r\n            resourcePath: \"");
            Write(new HtmlString(templatesPath));
            WriteLiteral("\",\r\n            idDefaultPage: \"");
            Write(defaultPageId);
            WriteLiteral("\",\r\n            pages: [\r\n                ");
            // DynamicPivotGridHelper.GetPages produces the literal inserted between the array
            // brackets of the pages option.
            Write(new HtmlString(DynamicPivotGridHelper.GetPages(pages)));
            // onChangedPage, called from each radio's onchange, tells the plugin instance stored
            // on the container to switch to that page.
            WriteLiteral(" \r\n            ]\r\n        });\r\n    };\r\n\r\n    var onChangedPage = function (idSelectedPage) {\r\n        $('#");
            Write(id);
            WriteLiteral("').data(\"lanvafenDynamicPivotGrid\").setPage(idSelectedPage);\r\n    };\r\n</script>\r\n\r\n");
        }
    }
}
