/*
 * Builds an MVC HtmlHelper over a bare view context and checks the markup that the library's
 * helper extension writes. It covers a dynamic pivot grid's container div, its page choices and
 * its jQuery start-up script, the error for a missing connection string, and three script bundles.
 * Whitespace is collapsed before matching, so the assertions don't depend on how the template is
 * indented. The resource test sets HttpContext.Current only around its calls and resets it in
 * finally, so later tests start without a current request.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using Lanvafen.Analytics.PivotGrid.Server.Mvc;
using Xunit;

namespace Lanvafen.Tests
{
    public class MvcHelperTests
    {
        // A host view's context; rendering reads nothing from it.
        private class FakeHttpContext : HttpContextBase { }

        /// <summary>
        /// Each test gets a fresh helper. The StringWriter gives the view context somewhere to
        /// write, and LanvafenAnalytics() is the entry point for every helper call below.
        /// </summary>
        private static LanvafenHtmlHelper Html()
        {
            var viewContext = new ViewContext { HttpContext = new FakeHttpContext(), Writer = new StringWriter() };
            return new HtmlHelper(viewContext, new ViewPage()).LanvafenAnalytics();
        }

        [Fact]
        public void DynamicPivotGrid_WritesTheControlWithItsPages()
        {
            var html = Html().DynamicPivotGrid(settings =>
            {
                settings.Id = "grid1";
                settings.ConnectionString = "Data Source=olap;Initial Catalog=Sales";
                settings.Locale = "ru";
                settings.ApplicationUrl = "/app";
                settings.DefaultPageId = "p2";
                settings.Pages.Add(page =>
                {
                    page.Id = "p1";
                    page.Caption = "Sales";
                    page.CubeName = "Sales";
                    page.Fields.AddToRows(DynamicPivotGridLayoutItemType.Hierarchy, "[Date].[Year]");
                    page.Fields.AddToData(DynamicPivotGridLayoutItemType.Measure, "[Measures].[Amount]");
                });
                settings.Pages.Add(page =>
                {
                    page.Id = "p2";
                    page.Caption = "Stock";
                    page.CubeName = "Stock";
                    page.Fields.AddToColumns(DynamicPivotGridLayoutItemType.NamedSet, "Top Products");
                });
            }).GetHtml().ToString();
            // Collapsing every run of whitespace to one space lets the assertions match the script
            // as one line, whatever line breaks the template uses.
            var text = Regex.Replace(html, @"\s+", " ");

            // DefaultPageId picks p2, so only that page is written with "checked". p1 keeps an
            // empty slot where the attribute would go, which shows up as " > " once whitespace is
            // collapsed.
            Assert.Contains("onChangedPage('p1')\" > Sales</div>", text);
            Assert.Contains("onChangedPage('p2')\" checked> Stock</div>", text);
            Assert.Contains("<div id=\"grid1\"", text);
            Assert.Contains("$('#grid1').lanvafenDynamicPivotGrid({ connectionString: \"Data Source=olap;Initial Catalog=Sales\", locale: \"ru\", applicationUrl: \"/app\",", text);
            Assert.Contains("idDefaultPage: \"p2\", pages: [ { id: \"p1\", cubeName: \"Sales\",", text);
            // Areas with no fields still come out as empty arrays. Hierarchies and measures carry
            // uniqueName, while the named set on the next page carries name instead.
            Assert.Contains("layout: { columns: [ ], rows: [ { type: \"hierarchy\", uniqueName: \"[Date].[Year]\" } ], filters: [ ], data: [ { type: \"measure\", uniqueName: \"[Measures].[Amount]\" } ] }", text);
            Assert.Contains("} }, { id: \"p2\", cubeName: \"Stock\",", text);
            Assert.Contains("layout: { columns: [ { type: \"namedSet\", name: \"Top Products\" } ], rows: [ ]", text);
            // useVisualTotals comes out true on the last page even though no setting above sets
            // it.
            Assert.Contains("useVisualTotals: true } } ] });", text);
        }

        [Fact]
        public void DynamicPivotGrid_WithoutConnectionString_Throws()
        {
            // The check runs inside DynamicPivotGrid itself, before GetHtml is called, and reports
            // the settings property path as the parameter name.
            var error = Assert.Throws<ArgumentNullException>(() => Html().DynamicPivotGrid(settings => settings.Id = "grid1"));
            Assert.Equal("settings.ConnectionString", error.ParamName);
        }

        [Fact]
        public void Resources_LeaveOutJQueryOrTheAngularApp_AndRootTheApplicationPath()
        {
            var html = Html();
            // The generated URLs are rooted at this request's application path, "/", which is why
            // every script source starts with /Assets.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "page", "", TextWriter.Null));
            try
            {
                var all = html.GetAllResources().ToString();
                var withoutJQuery = html.GetResourcesWithoutJQuery().ToString();
                var controlsOnly = html.GetResources().ToString();

                Assert.StartsWith("<script src=\"/Assets/vendors/jquery/jquery.min.js\"></script>", all);
                Assert.Contains("/Assets/vendors/angular/angular.min.js", all);
                Assert.DoesNotContain("jquery", withoutJQuery, StringComparison.OrdinalIgnoreCase);
                Assert.Contains("<script src=\"/Assets/js/app.min.js\"></script>", withoutJQuery);
                // GetResources keeps jQuery but leaves out Angular and the app bundle.
                // GetResourcesWithoutJQuery is the reverse: it has app.min.js and nothing named
                // jquery.
                Assert.Contains("/Assets/vendors/jquery/jquery.min.js", controlsOnly);
                Assert.DoesNotContain("angular", controlsOnly);
                Assert.DoesNotContain("app", controlsOnly);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
