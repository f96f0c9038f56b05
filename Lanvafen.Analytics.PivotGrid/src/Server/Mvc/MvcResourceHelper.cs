/*
 * Builds the script and stylesheet tags the pivot grid needs. Each public method picks a bundle of
 * fixed asset paths, prefixes each path with the application's virtual path, and emits all script
 * tags followed by all link tags. GetAllResources includes jQuery, Angular and the app bundle.
 * GetResourcesWithoutJQuery drops jQuery and jQuery UI but keeps Angular and the app bundle.
 * GetResources keeps jQuery but leaves out Angular and both app files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public static class MvcResourceHelper
    {
        private const string ScriptHtmlTemplate = "<script src=\"{0}\"></script>";
        private const string StyleSheetHtmlTemplate = "<link rel=\"stylesheet\" href=\"{0}\"/>";

        private static string GetApplicationPath()
        { 
            // Reads HttpContext.Current, so it must run during a request. A trailing slash is
            // trimmed so that joining with asset paths, which all start with "/", gives a single
            // slash. An ApplicationPath of "/" becomes "" and yields "/Assets/js/app.min.js",
            // while "/reports" yields "/reports/Assets/js/app.min.js".
            string appUrl = HttpContext.Current.Request.ApplicationPath;
            if (appUrl != null && appUrl.EndsWith("/"))
            {
                appUrl = appUrl.Remove(appUrl.Length - 1);
            }

            return appUrl;
        }

        #region all resource paths
        /// <summary>
        /// jQuery core precedes jQuery UI, and where this list is used it comes first, because
        /// browsers run script tags in document order.
        /// </summary>
        private static readonly List<string> JsJquery = new List<string>
        {
            // jQuery
            "/Assets/vendors/jquery/jquery.min.js",
            "/Assets/vendors/jqueryUI/jquery-ui.js"
        };

        private static readonly string CssJqueryUi = "/Assets/vendors/jqueryUI/jquery-ui.min.css";

        /// <summary>
        /// Shared vendor scripts used by every bundle. The cldr files come before the globalize
        /// files, and the whole list follows jQuery whenever jQuery is emitted.
        /// </summary>
        private static readonly List<string> Js = new List<string>
        {
            // cldr & globalize
            "/Assets/vendors/cldr/cldr.js",
            "/Assets/vendors/cldr/event.js",
            "/Assets/vendors/cldr/supplemental.js",
            "/Assets/vendors/globalize/globalize.js",
            "/Assets/vendors/globalize/message.js",
            "/Assets/vendors/globalize/number.js",

            // bootstrap
            "/Assets/vendors/bootstrap/bootstrap.min.js",

            // handsontable
            "/Assets/vendors/handsontable/handsontable.full.min.js",

            // d3 & d3.geo
            "/Assets/vendors/d3/d3.min.js",
            "/Assets/vendors/topojson/topojson-client.min.js",

            // iso-3166-2
            "/Assets/vendors/iso-3166-2/iso3166.min.js"
        };

        private static readonly List<string> Css = new List<string>
        {
            // FontAwesome
            "/Assets/vendors/fontAwesome/font-awesome.min.css",

            // Bootstrap
            "/Assets/vendors/bootstrap/bootstrap-galnoniaisThemeScoped.min.css",

            // handsontable
            "/Assets/vendors/handsontable/handsontable.full.min.css",
        };

        /// <summary>
        /// Angular core precedes its translate, sanitize and loader modules and Angular-UI. Only
        /// GetAllResources and GetResourcesWithoutJQuery include this list.
        /// </summary>
        private static readonly List<string> JsAngular = new List<string>
        {
            // Angular
            "/Assets/vendors/angular/angular.min.js",
            "/Assets/vendors/angular/angular-translate.min.js",
            "/Assets/vendors/angular/angular-sanitize.min.js",
            "/Assets/vendors/angular/angular-translate-loader-static-files.min.js",

            // Angular-UI
            "/Assets/vendors/angularUI/ui-bootstrap-tpls.min.js"
        };

        private static readonly string JsLanvafenControls = "/Assets/js/lanvafenControls.min.js";

        private static readonly string CssLanvafenControls = "/Assets/css/lanvafenControls.min.css";

        private static readonly string JsLanvafenApp = "/Assets/js/app.min.js";

        private static readonly string CssLanvafenApp = "/Assets/css/appScoped.min.css";
        #endregion

        #region methods
        private static IList<string> GetAllJsPaths()
        {
            var appUrl = GetApplicationPath();

            // The order is jQuery, shared vendors, Angular, the app bundle and then the controls
            // bundle, and the script tags are emitted in that order.
            var list = new List<string>(JsJquery);
            list.AddRange(Js);
            list.AddRange(JsAngular);
            list.Add(JsLanvafenApp);
            list.Add(JsLanvafenControls);

            return list.Select(path => appUrl + path).ToList();
        }

        private static IList<string> GetJsPathsWithoutJQuery()
        {
            var appUrl = GetApplicationPath();

            // Same order as GetAllJsPaths without the two jQuery entries.
            var list = new List<string>(Js);
            list.AddRange(JsAngular);
            list.Add(JsLanvafenApp);
            list.Add(JsLanvafenControls);

            return list.Select(path => appUrl + path).ToList();
        }

        private static IList<string> GetAllCssPaths()
        {
            var appUrl = GetApplicationPath();

            // The initializer appends the app and controls sheets after the vendor sheets, and
            // Insert(0) then puts jQuery UI first. The result is jquery-ui, font-awesome,
            // bootstrap, handsontable, appScoped, lanvafenControls. Later sheets win CSS ties, so
            // the Lanvafen rules override vendor rules of equal specificity.
            var list = new List<string>(Css) { CssLanvafenApp, CssLanvafenControls };
            list.Insert(0, CssJqueryUi);

            return list.Select(path => appUrl + path).ToList();
        }

        private static IList<string> GetCssPathsWithoutJQueryUi()
        {
            var appUrl = GetApplicationPath();

            var list = new List<string>(Css) { CssLanvafenApp, CssLanvafenControls };

            return list.Select(path => appUrl + path).ToList();
        }

        public static string GetResourcesWithoutJQuery()
        {
            // Emits the scripts before the stylesheets, all in one string with no separator
            // between tags.
            var builder = new StringBuilder();
            
            foreach (var script in GetJsPathsWithoutJQuery())
            {
                builder.AppendFormat(ScriptHtmlTemplate, script);
            }

            foreach (var css in GetCssPathsWithoutJQueryUi())
            {
                builder.AppendFormat(StyleSheetHtmlTemplate, css);
            }

            return builder.ToString();
        }

        public static string GetAllResources()
        {
            var builder = new StringBuilder();

            foreach (var script in GetAllJsPaths())
            {
                builder.AppendFormat(ScriptHtmlTemplate, script);
            }

            foreach (var css in GetAllCssPaths())
            {
                builder.AppendFormat(StyleSheetHtmlTemplate, css);
            }

            return builder.ToString();
        }



        private static IList<string> GetJsPaths()
        {
            var appUrl = GetApplicationPath();

            // Script bundle for GetResources: jQuery, the shared vendor scripts and the controls
            // script, with no Angular and no app bundle.
            var list = new List<string>(JsJquery);
            list.AddRange(Js);
            list.Add(JsLanvafenControls);

            return list.Select(path => appUrl + path).ToList();
        }

        private static IList<string> GetCssPaths()
        {
            var appUrl = GetApplicationPath();

            // Stylesheets for GetResources: jQuery UI first, then the vendor sheets, then only the
            // controls sheet.
            var list = new List<string>(Css){CssLanvafenControls};
            list.Insert(0, CssJqueryUi);

            return list.Select(path => appUrl + path).ToList();
        }

        public static string GetResources()
        {
            var builder = new StringBuilder();

            foreach (var script in GetJsPaths())
            {
                builder.AppendFormat(ScriptHtmlTemplate, script);
            }

            foreach (var css in GetCssPaths())
            {
                builder.AppendFormat(StyleSheetHtmlTemplate, css);
            }

            return builder.ToString();
        }
        #endregion
    }
}
