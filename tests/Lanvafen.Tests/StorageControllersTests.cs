/*
 * Drives the web app's report and page storage end to end: each test posts JSON through
 * WebApiHost, then checks both the JSON replies and the files the controllers leave under the
 * site's App_Data/Storage folders. The static constructor marks the test domain as an ASP.NET
 * application rooted at the copied site folder. Because xUnit builds a fresh instance for each
 * test, the constructor gives every test its own HttpContext, and Dispose deletes App_Data, so
 * every test starts from empty storage. The tests save, list, read, validate, export, import and
 * delete reports, pages and folders, and check that deleted entries are moved into a "deleted"
 * folder instead of vanishing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvafen.Tests
{
    public class StorageControllersTests : IDisposable
    {
        // The site's own Web.config, which the build copies into site/ beside the tests.
        private static readonly string Site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site");

        /// <summary>
        /// A static constructor runs once, before the first instance is built, so these domain
        /// settings are already in place when the instance constructor creates the first
        /// HttpContext.
        /// </summary>
        static StorageControllersTests()
        {
            // This domain marked as the site's application the way Mono's ApplicationHost marks the
            // domains it creates. The application path is the site's own, so no configuration cached
            // for another test's "/" context stands in for the site's.
            AppDomain.CurrentDomain.SetData(".appVPath", "/lanvafen");
            // With the physical root set to the site folder, App_Data resolves inside Site, which
            // is where Reports and the deleted-folder checks look for the stored files.
            AppDomain.CurrentDomain.SetData(".appPath", Site + "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        }

        public StorageControllersTests()
        {
            // The minimal worker request asks for "page" with an empty query and throws its output
            // away; it only exists to give code on the request path a current context.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("page", "", TextWriter.Null));
        }

        public void Dispose()
        {
            // Clearing the context stops one test's HttpContext from being seen by the next.
            HttpContext.Current = null;
            // The recursive delete removes every storage file the test wrote, and later tests rely
            // on this: the emptiness checks after a delete would fail if an earlier test's entries
            // were still there.
            Directory.Delete(Path.Combine(Site, "App_Data"), true);
        }

        private static string Reports(string path)
        {
            // For example, Reports("public/deleted/r1.entry.content") gives
            // Site/App_Data/Storage/Reports/public/deleted/r1.entry.content.
            return Path.Combine(Site, "App_Data/Storage/Reports", path);
        }

        private static HttpResponseMessage Post(string url, object body)
        {
            // The body is written as JSON with its property names exactly as spelled in the
            // anonymous object. The status is not checked here, so tests that expect a failure
            // call this directly.
            return WebApiHost.Send(url, new ObjectContent<object>(body, new JsonMediaTypeFormatter()));
        }

        private static JToken PostOk(string url, object body)
        {
            var response = Post(url, body);
            // A reply without content reads as "", and PostOk then returns null instead of trying
            // to parse it.
            var text = response.Content == null ? "" : response.Content.ReadAsStringAsync().Result;
            // On failure the message carries the URL, the status and the reply body, which shows
            // what the server refused.
            Assert.True(response.IsSuccessStatusCode, url + ": " + response.StatusCode + " " + text);
            return text == "" ? null : JToken.Parse(text);
        }

        private static object SalesPage()
        {
            // One Sales page: the Products hierarchy on rows, the values placeholder on columns
            // and Sales Amount as data. Several tests save it, both as a report's page and as a
            // stand-alone page.
            return new
            {
                id = "6f1c2a52-0d7e-4f57-9d43-2f4f4b1f7a10",
                cubeName = "Sales",
                caption = "Sales by product",
                layout = new
                {
                    filters = new object[0],
                    rows = new object[] { new { type = "hierarchy", uniqueName = "[Product].[Products]" } },
                    columns = new object[] { new { type = "values" } },
                    data = new object[] { new { type = "measure", uniqueName = "[Measures].[Sales Amount]" } }
                }
            };
        }

        [Fact]
        public void Report_IsSavedListedReadAndDeleted()
        {
            PostOk("api/reportsStorage/saveReport", new { id = "r1", caption = "Sales", isPublic = true, content = new { pages = new[] { SalesPage() } } });

            var tree = PostOk("api/reportsStorage/getReports", new { });
            // The storage tree always has two roots, "Public" then "User". A report saved with
            // isPublic true appears among the items of tree[0].
            Assert.Equal(new[] { "Public", "User" }, tree.Select(folder => (string)folder["caption"]));
            Assert.Equal("Sales", (string)tree[0]["items"].Single()["caption"]);

            var report = PostOk("api/reportsStorage/getReport", new { id = "r1", isPublic = true });
            var page = report["content"]["pages"].Single();
            // The saved content carries no version, yet the reply reads "1.0", so the version is
            // added on the server side.
            Assert.Equal("1.0", (string)report["version"]);
            Assert.Equal("[Product].[Products]", (string)page["layout"]["rows"].Single()["uniqueName"]);
            Assert.Equal("values", (string)page["layout"]["columns"].Single()["type"]);
            Assert.Equal("[Measures].[Sales Amount]", (string)page["layout"]["data"].Single()["uniqueName"]);

            PostOk("api/reportsStorage/deleteReport", new { id = "r1", isPublic = true });
            Assert.Empty(PostOk("api/reportsStorage/getReports", new { })[0]["items"]);
            // After deletion the listing is empty, but the content file still exists under
            // public/deleted with the ".entry.content" suffix.
            Assert.True(File.Exists(Reports("public/deleted/r1.entry.content")));
        }

        [Fact]
        public void Page_ExportedAsXml_IsImportedIntoAFolderUnderANewId()
        {
            PostOk("api/pagesStorage/saveFolder", new { id = "f1", caption = "Imported", isPublic = true });
            PostOk("api/pagesStorage/savePage", new { id = "p1", caption = "Sales by product", isPublic = true, content = SalesPage() });

            // The export reply is a JSON string token holding the XML text, which the cast turns
            // into a plain string.
            var xml = (string)PostOk("api/pagesStorage/convertPageOfReportToXmlFile", new { id = "p1", isPublic = true });
            Assert.Contains("<UniqueName>[Measures].[Sales Amount]</UniqueName>", xml);
            PostOk("api/pagesStorage/convertXmlFileToPageOfReport", new { content = xml, folder = new { id = "f1", isPublic = true } });

            var items = PostOk("api/pagesStorage/getPages", new { })[0]["items"];
            // The first item in the public root is taken to be folder f1, and the imported page is
            // its only child.
            var imported = items[0]["items"].Single();
            Assert.Equal("Sales by product", (string)imported["caption"]);
            // An import never reuses the exported id. The new id is then used to read the page and
            // check its parent and layout.
            Assert.NotEqual("p1", (string)imported["id"]);
            var page = PostOk("api/pagesStorage/getPage", new { id = (string)imported["id"], isPublic = true });
            Assert.Equal("f1", (string)page["parentId"]);
            Assert.Equal("[Product].[Products]", (string)page["content"]["layout"]["rows"].Single()["uniqueName"]);
        }

        [Fact]
        public void Report_IsValidatedAsStored_AndExportedAsXmlImportedIntoAFolderUnderANewId()
        {
            // Read back as from the storage: an unversioned report loses its pages' old extension placement.
            Func<string, JToken> validate = version => PostOk("api/reportsStorage/validateReport", new { id = "r1", caption = "Sales", version,
                content = new { pages = new[] { new { cubeName = "Sales", caption = "Sales", placementLayoutModeDataViewer = 2 } } } })["content"]["pages"].Single();
            // With version "1.0" the page's value of 2 is kept; with no version the same input
            // comes back as 0.
            Assert.Equal(2, (int)validate("1.0")["placementLayoutModeDataViewer"]);
            Assert.Equal(0, (int)validate(null)["placementLayoutModeDataViewer"]);

            PostOk("api/reportsStorage/saveFolder", new { id = "f1", caption = "Imported", isPublic = true });
            PostOk("api/reportsStorage/saveReport", new { id = "r1", caption = "Sales", isPublic = true, content = new { pages = new[] { SalesPage() } } });

            var xml = (string)PostOk("api/reportsStorage/convertReportToXmlFile", new { id = "r1", isPublic = true });
            Assert.Contains("<UniqueName>[Measures].[Sales Amount]</UniqueName>", xml);
            PostOk("api/reportsStorage/convertXmlFileToReport", new { content = xml, folder = new { id = "f1", isPublic = true } });

            // Path: the public root, then its first item (folder f1), then that folder's only
            // child, which is the imported report.
            var imported = PostOk("api/reportsStorage/getReports", new { })[0]["items"][0]["items"].Single();
            Assert.Equal("Sales", (string)imported["caption"]);
            Assert.NotEqual("r1", (string)imported["id"]);
            var report = PostOk("api/reportsStorage/getReport", new { id = (string)imported["id"], isPublic = true });
            Assert.Equal("f1", (string)report["parentId"]);
            Assert.Equal("[Product].[Products]", (string)report["content"]["pages"].Single()["layout"]["rows"].Single()["uniqueName"]);
        }

        [Fact]
        public void DeletedPageAndPagesFolder_AreMovedIntoTheDeletedFolder()
        {
            PostOk("api/pagesStorage/saveFolder", new { id = "f1", caption = "Old", isPublic = true });
            PostOk("api/pagesStorage/savePage", new { id = "p1", caption = "Sales by product", isPublic = true, content = SalesPage() });

            PostOk("api/pagesStorage/deletePage", new { id = "p1", isPublic = true });
            // Once the page is deleted, the folder is the only entry left in the public root.
            Assert.Equal("folder", (string)PostOk("api/pagesStorage/getPages", new { })[0]["items"].Single()["type"]);
            PostOk("api/pagesStorage/deleteFolder", new { id = "f1", isPublic = true });

            Assert.Empty(PostOk("api/pagesStorage/getPages", new { })[0]["items"]);
            var deleted = Path.Combine(Site, "App_Data/Storage/Pages/public/deleted");
            // Each deleted entry keeps an XML description file, ".entry.description", that still
            // holds its caption.
            Assert.Contains("<Caption>Sales by product</Caption>", File.ReadAllText(Path.Combine(deleted, "p1.entry.description")));
            Assert.Contains("<Caption>Old</Caption>", File.ReadAllText(Path.Combine(deleted, "f1.entry.description")));
        }

        [Fact]
        public void DeletedFolder_IsMovedIntoTheDeletedFolder()
        {
            PostOk("api/reportsStorage/saveFolder", new { id = "f1", caption = "Old", isPublic = true });
            Assert.Equal("folder", (string)PostOk("api/reportsStorage/getReports", new { })[0]["items"].Single()["type"]);

            PostOk("api/reportsStorage/deleteFolder", new { id = "f1", isPublic = true });

            Assert.Empty(PostOk("api/reportsStorage/getReports", new { })[0]["items"]);
            // A live folder is described by "f1.folder.description". After deletion that file is
            // gone, and the description is stored as an ".entry.description" inside the deleted
            // folder.
            Assert.False(File.Exists(Reports("public/f1.folder.description")));
            Assert.Contains("<Caption>Old</Caption>", File.ReadAllText(Reports("public/deleted/f1.entry.description")));
        }

        [Fact]
        public void Report_IsExportedToExcelPageByPage()
        {
            // The parent hierarchy id is the level name cut at its last dot, e.g.
            // "[Product].[Products].[Category]" gives "[Product].[Products]". The cube name is
            // written in brackets here, unlike in SalesPage.
            Func<string, string, object> page = (id, level) => new
            {
                id, cubeName = "[Sales]", caption = level,
                layout = new
                {
                    filters = new object[0],
                    rows = new object[] { new { type = "level", uniqueName = level, parentHirerachyId = level.Substring(0, level.LastIndexOf('.')) } },
                    columns = new object[] { new { type = "values" } },
                    data = new object[] { new { type = "measure", uniqueName = "[Measures].[Sales Amount]" } }
                },
                queryDesignerSetting = new { hideEmptyRows = true }
            };
            PostOk("api/reportsStorage/saveReport", new { id = "r1", caption = "Sales", isPublic = true, content = new { pages = new[] {
                page("6f1c2a52-0d7e-4f57-9d43-2f4f4b1f7a11", "[Product].[Products].[Category]"),
                page("6f1c2a52-0d7e-4f57-9d43-2f4f4b1f7a12", "[Geography].[Geography].[Country]") } } });

            var ids = PostOk("api/exportReport/reportContent/xls", new { reportId = "r1", connectionString = "Data Source=localhost;Catalog=Sample", isPublic = true });
            // The export returns one id per page, in page order: ids[0] is the category sheet and
            // ids[1] the country sheet.
            Assert.Equal(2, ids.Count());

            string sheetName;
            // Each row read from a sheet is an array of cell texts, so a member caption is paired
            // with its plain number, e.g. Bikes with 42600.
            var categories = ExportTests.ReadRows(ExportRoutesTests.Download((string)ids[0]), out sheetName);
            Assert.Contains(categories, r => r.SequenceEqual(new[] { "Bikes", "42600" }));
            Assert.Contains(categories, r => r.SequenceEqual(new[] { "Clothing", "1175" }));
            var countries = ExportTests.ReadRows(ExportRoutesTests.Download((string)ids[1]), out sheetName);
            Assert.Contains(countries, r => r.SequenceEqual(new[] { "Germany", "15884" }));

            // A page filtered by a member tree as the member choice sends it: the flags on the chosen node, none on its ancestor.
            var germany = JObject.FromObject(page("6f1c2a52-0d7e-4f57-9d43-2f4f4b1f7a13", "[Product].[Products].[Category]"));
            // Replacing the filters on a JObject copy leaves the rest of the generated page
            // untouched.
            germany["layout"]["filters"] = JArray.Parse(@"[ { 'type': 'hierarchy', 'uniqueName': '[Geography].[Geography]', 'filter': { 'customFilter': { 'isUsed': false, 'labelFilter': {} }, 'smartCustomFilter': { 'isUsed': false }, 'membersFilter': {
                'isUsed': true, 'set': '{[Geography].[Geography].[Country].&[Germany]}', 'selectionNodes': [ { 'uniqueName': '[Geography].[Geography].[All]',
                'childNodes': [ { 'uniqueName': '[Geography].[Geography].[Country].&[Germany]', 'selectedSelf': true, 'childNodes': [] } ] } ] } } } ]");
            PostOk("api/reportsStorage/saveReport", new { id = "r2", caption = "Germany", isPublic = true, content = new { pages = new[] { germany } } });
            ids = PostOk("api/exportReport/reportContent/xls", new { reportId = "r2", connectionString = "Data Source=localhost;Catalog=Sample", isPublic = true });
            var germanyCategories = ExportTests.ReadRows(ExportRoutesTests.Download((string)ids.Single()), out sheetName);
            // With the Germany filter applied, Bikes drops from the unfiltered 42600 to 15000,
            // which shows the filter reached the exported query.
            Assert.Contains(germanyCategories, r => r.SequenceEqual(new[] { "Bikes", "15000" }));
        }

        [Fact]
        public void IdLeavingTheStorageFolder_IsRefused()
        {
            var response = Post("api/reportsStorage/saveReport", new { id = "../escaped", caption = "Out", isPublic = true, content = new { pages = new object[0] } });

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.False(File.Exists(Reports("escaped.entry.description")));
        }
    }
}
