/*
 * Runs the Web API routes under api/olap, api/olap/memberchoice and api/cnp by posting JSON bodies
 * through WebApiHost.Send, against the Sample catalog at localhost and its Sales cube. xUnit
 * builds a new instance for each test, so the constructor gives each test its own HttpContext and
 * InProc session, and what-if state under 'grid1' can't leak between tests. Call asserts success
 * and parses the reply; Post returns the raw response for the error cases; Select runs MDX through
 * api/olap/select; and Captions turns an axis of the reply into caption strings. The expected
 * numbers are those of the sample data.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvafen.Tests
{
    /// <summary>The routes of api/olap, api/olap/memberchoice and api/cnp, called as Web API calls them, on the sample cube.</summary>
    public class OlapRoutesTests
    {
        /// <summary>
        /// A JSON fragment without braces; Post adds them, so bodies are built by joining fragments
        /// with commas.
        /// </summary>
        private const string Connection = "'connection': 'Data Source=localhost;Catalog=Sample'";

        // The request's context, with the InProc session in which the controllers keep the what-if connection.
        public OlapRoutesTests()
        {
            // The page "api" and the empty query string only fill the request; the response output
            // goes to a StringWriter that nothing reads.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "api", null, new StringWriter()));
            // A fresh session id and an empty item collection for each test; 20 is the session
            // timeout in minutes.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer(Guid.NewGuid().ToString(),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        }

        private static HttpResponseMessage Post(string url, string body)
        {
            // For example, Post(url, "'a': 1") sends {'a': 1} as UTF-8 application/json.
            return WebApiHost.Send(url, new StringContent("{" + body + "}", Encoding.UTF8, "application/json"));
        }

        private static JToken Call(string url, string body)
        {
            var response = Post(url, body);
            // Routes such as update and rollback may answer with no body, which Call turns into
            // null instead of a parse error.
            var text = response.Content == null ? "" : response.Content.ReadAsStringAsync().Result;
            // The reply text is the assert's message, so a server error shows up in the failing
            // test.
            Assert.True(response.IsSuccessStatusCode, text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        private static string[] Captions(JToken axis)
        {
            // Each position lists its members by Id, which is looked up in the axis's members map;
            // a tuple over two hierarchies gives, for example, "Germany / Road Bike".
            return axis["positions"].Select(p => string.Join(" / ", p["positions"].Select(m => (string)axis["members"][(string)m["Id"]]["caption"]))).ToArray();
        }

        private static JToken Select(string query, string more = "")
        {
            // JsonConvert.ToString quotes and escapes the MDX, so quotes and line breaks in a
            // query survive as one JSON string; more must start with a comma.
            return Call("api/olap/select", Connection + ", 'query': " + JsonConvert.ToString(query) + more);
        }

        [Fact]
        public void StateToMdxToSelect_GivesTheFilteredSumsSortedWithTotals()
        {
            // Rows are the children of Bikes, columns are the years, Germany is the slicer,
            // empties are hidden, and rows are sorted by Sales Amount with direction 0.
            var queries = Call("api/olap/transformStateToMdx", Connection + @", 'state': { 'cubeName': '[Sales]',
                'rows': [ { 'type': 'hierarchy', 'uniqueName': '[Product].[Products]',
                    'filter': { 'membersFilter': { 'isUsed': true, 'set': '{[Product].[Products].[Category].&[Bikes].Children}' } } } ],
                'columns': [ { 'type': 'level', 'uniqueName': '[Date].[Calendar].[Year]', 'parentHirerachyId': '[Date].[Calendar]' } ],
                'data': [ { 'type': 'measure', 'uniqueName': '[Measures].[Sales Amount]' } ],
                'filters': [ { 'type': 'hierarchy', 'uniqueName': '[Geography].[Geography]',
                    'filter': { 'membersFilter': { 'isUsed': true, 'set': '{[Geography].[Geography].[Country].&[Germany]}' } } } ],
                'queryDesignerSetting': { 'hideEmptyColumns': true, 'hideEmptyRows': true } },
                'sortingRowsOptions': { 'isUsed': true, 'mode': 0, 'sortingByMeasure': { 'measureUniqueName': '[Measures].[Sales Amount]', 'direction': 0 } }");

            // The reply carries cells plus the rowTotals and columnTotals checked below.
            var data = Select((string)queries["query"], ", 'visualCalculations': [1, 2]");

            // The German sales of the two bikes, Road Bike first by its larger sum.
            Assert.Equal(new[] { "2023", "2024" }, Captions(data["columns"]));
            // Road Bike totals 9000 and Mountain Bike 1200 + 4800 = 6000, so Road Bike leads.
            Assert.Equal(new[] { "Road Bike", "Mountain Bike" }, Captions(data["rows"]));
            // Cells run row by row. The empty 2024 cell of Road Bike is null but the column stays,
            // because Mountain Bike has 4800 there.
            Assert.Equal("[[9000.0,null],[1200.0,4800.0]]", data["cells"]["values"].ToString(Formatting.None));
            // Row totals skip the null: 9000 for Road Bike, 1200 + 4800 = 6000 for Mountain Bike.
            Assert.Equal(new double[] { 9000, 6000 }, data["rowTotals"].Values<double>());
            // Column totals: 2023 is 9000 + 1200 = 10200, and 2024 is only 4800.
            Assert.Equal(new double[] { 10200, 4800 }, data["columnTotals"].Values<double>());
        }

        [Fact]
        public void DrillActions_ShowTheChildrenOfTheDrilledMemberAndOnlyDrillsInsideTheSetStay()
        {
            // Drilling down Bikes under Germany turns the rows from Germany × categories into
            // Germany × Bikes' children.
            var queries = Call("api/olap/transformMdxToMdx", @"'query': 'SELECT {[Measures].[Sales Amount]} ON 0,
                [Geography].[Geography].[Country].&[Germany] * [Product].[Products].[Category].Members ON 1 FROM [Sales]',
                'hideEmptyRows': true, 'rowsPaneHierarchies': ['[Geography].[Geography]', '[Product].[Products]'], 'columnsPaneHierarchies': ['[Measures]'],
                'actions': [ { 'actionType': 'drillDown', 'header': { 'uniqueName': '[Product].[Products].[Category].&[Bikes]',
                    'hierarchyUniqueName': '[Product].[Products]', 'axisType': 'rows', 'ancestors': ['[Geography].[Geography].[Country].&[Germany]'] } } ]");

            var data = Select((string)queries["query"]);
            // Other categories are gone and only the bikes remain, in alphabetical order since no
            // sort was asked.
            Assert.Equal(new[] { "Germany / Mountain Bike", "Germany / Road Bike" }, Captions(data["rows"]));
            // 6000 and 9000 match the per-bike totals of the first test.
            Assert.Equal("[[6000.0],[9000.0]]", data["cells"]["values"].ToString(Formatting.None));

            // A member whose children follow it is drilled down.
            var rows = Select(@"SELECT {[Measures].[Sales Amount]} ON 0, DrillDownMember(DrillDownMember({[Product].[Products].[All]},
                {[Product].[Products].[All]}), {[Product].[Products].[Category].&[Bikes]}) ON 1 FROM [Sales]")["rows"];
            // All Products is followed by the categories and Bikes by its products, so only these
            // two members are flagged DrilledDown.
            Assert.Equal(new[] { "All Products", "Bikes" }, rows["positions"].Select(p => p["positions"].Single())
                .Where(m => (bool)m["DrilledDown"]).Select(m => (string)rows["members"][(string)m["Id"]]["caption"]));

            // The drill-down of Accessories falls out because Accessories isn't in the set, while
            // the expand on the columns axis is kept.
            var actions = Call("api/olap/getActualActions", Connection + @", 'cubeName': '[Sales]', 'axisType': 'rows',
                'set': '{[Product].[Products].[Category].&[Bikes], [Product].[Products].[Category].&[Clothing]}',
                'actions': [
                    { 'actionType': 'drillDown', 'header': { 'uniqueName': '[Product].[Products].[Category].&[Bikes]', 'hierarchyUniqueName': '[Product].[Products]', 'axisType': 'rows' } },
                    { 'actionType': 'drillDown', 'header': { 'uniqueName': '[Product].[Products].[Category].&[Accessories]', 'hierarchyUniqueName': '[Product].[Products]', 'axisType': 'rows' } },
                    { 'actionType': 'expand', 'header': { 'uniqueName': '[Date].[Calendar].[Year].&[2023]', 'hierarchyUniqueName': '[Date].[Calendar]', 'axisType': 'columns' } } ]");
            // The expand comes back ahead of the drill-down, unlike their order in the request.
            Assert.Equal(new[] { "expand [Date].[Calendar].[Year].&[2023]", "drillDown [Product].[Products].[Category].&[Bikes]" },
                actions.Select(a => a["actionType"] + " " + a["header"]["uniqueName"]));

            // An expand on the edited axis is kept beside its drill-downs.
            actions = Call("api/olap/getActualActions", Connection + @", 'cubeName': '[Sales]', 'axisType': 'rows',
                'set': '{[Product].[Products].[Category].&[Bikes], [Product].[Products].[Category].&[Clothing]}',
                'actions': [
                    { 'actionType': 'drillDown', 'header': { 'uniqueName': '[Product].[Products].[Category].&[Bikes]', 'hierarchyUniqueName': '[Product].[Products]', 'axisType': 'rows' } },
                    { 'actionType': 'expand', 'header': { 'uniqueName': '[Product].[Products].[Category].&[Clothing]', 'hierarchyUniqueName': '[Product].[Products]', 'axisType': 'rows' } } ]");
            // Here both actions are kept and in the order they were sent.
            Assert.Equal(new[] { "drillDown [Product].[Products].[Category].&[Bikes]", "expand [Product].[Products].[Category].&[Clothing]" },
                actions.Select(a => a["actionType"] + " " + a["header"]["uniqueName"]));
        }

        [Fact]
        public void MemberChoice_GivesTheLevelsWithPropertiesTheMembersAndTheirCount()
        {
            // moveAllToEnd=true moves (All) behind Country and City.
            var levels = Call("api/olap/memberchoice/getLevels?moveAllToEnd=true", Connection + ", 'cubeName': 'Sales', 'hierarchyUniqueName': '[Geography].[Geography]'");
            Assert.Equal(new[] { "Country", "City", "(All)" }, levels["levels"].Select(l => (string)l["caption"]));
            // City's Population is the hierarchy's only member property.
            Assert.Equal("[Geography].[Geography].[City].[Population]", (string)levels["properties"].Single()["UniqueName"]);

            var members = Call("api/olap/memberchoice/getMembers", Connection + @", 'query': 'SELECT [Product].[Products].[Category].&[Bikes].Children
                DIMENSION PROPERTIES HIERARCHY_UNIQUE_NAME, PARENT_UNIQUE_NAME ON 0 FROM [Sales]'");
            Assert.Equal(new[] { "Mountain Bike", "Road Bike" }, members.Select(m => (string)m["caption"]));
            // Parents run from the top: All Products, then Bikes.
            Assert.Equal(new[] { "All Products", "Bikes" }, members[0]["parents"].Select(p => (string)p["caption"]));

            var count = Call("api/olap/memberchoice/getMemberCount", Connection + @", 'query':
                'WITH MEMBER [Measures].[Members] AS Count([Product].[Products].[Product].Members) SELECT [Measures].[Members] ON 0 FROM [Sales]'");
            // The count query's reply is a single number: the 6 members of the Product level.
            Assert.Equal(6, (int)count);
        }

        [Fact]
        public void ActualizeSelectionTree_HangsTheSelectionUnderItsAncestorsWithItsFlags()
        {
            // The selection tree goes in as a JSON string inside the body; the doubled quotes of
            // the verbatim string become plain quotes.
            var tree = Call("api/olap/memberchoice/actualizeSelectionTree", Connection + @", 'cubeName': '[Sales]', 'hierarchyUniqueName': '[Product].[Products]',
                'selectionTree': '[ { ""uniqueName"": ""[Product].[Products].[Category].&[Bikes]"", ""selectedChildren"": true },
                    { ""uniqueName"": ""[Product].[Products].[Product].&[Helmet]"", ""selectedSelf"": true } ]'");

            // The reply is one root, All, with Bikes and Accessories under it.
            var all = tree.Single();
            Assert.Equal("[Product].[Products].[All]", (string)all["uniqueName"]);
            // Accessories is added only as Helmet's ancestor and carries no selectedChildren
            // value, hence the empty flag.
            Assert.Equal(new[] { "[Product].[Products].[Category].&[Bikes] children", "[Product].[Products].[Category].&[Accessories] " },
                all["childNodes"].Select(n => n["uniqueName"] + " " + (n["selectedChildren"] != null ? "children" : "")));
            // Helmet hangs under Accessories with its own selectedSelf flag.
            Assert.True((bool)all["childNodes"][1]["childNodes"].Single()["selectedSelf"]);
        }

        [Fact]
        public void WhatIf_UpdateShowsInTheSessionsConnectionUntilRollbackAndSaveCommitsIt()
        {
            const string query = "SELECT {[Measures].[Sales Amount]} ON 0, [Product].[Products].[Category].&[Bikes] ON 1 FROM [Sales]";
            const string update = Connection + @", 'contextId': 'grid1', 'updateScript': 'UPDATE CUBE [Sales] SET ([Measures].[Sales Amount],
                [Date].[Calendar].[Month].&[2023-01], [Product].[Products].[Product].&[Mountain Bike], [Geography].[Geography].[City].&[Berlin]) = 2000'";
            // Reads the value through the session's connection of context 'grid1', where an
            // uncommitted update shows.
            Func<double> bikes = () => (double)Select(query, ", 'contextId': 'grid1'")["cells"]["values"][0][0];

            Call("api/olap/update", update);
            // Writing 2000 to one cell raises Bikes from 42600 to 43400, by 800, which is 2000
            // minus what that cell held before.
            Assert.Equal(43400, bikes());
            // Without a contextId, the query doesn't see the uncommitted update.
            Assert.Equal(42600, (double)Select(query)["cells"]["values"][0][0]);
            Call("api/olap/rollback", Connection + ", 'contextId': 'grid1'");
            // Rollback drops the update, so the context is back to 42600.
            Assert.Equal(42600, bikes());

            Call("api/olap/update", update);
            Call("api/olap/save", Connection + ", 'contextId': 'grid1'");
            // After save, the update is committed and a rollback of 'grid1' gives a server error.
            var rollback = Post("api/olap/rollback", Connection + ", 'contextId': 'grid1'");
            Assert.Equal(HttpStatusCode.InternalServerError, rollback.StatusCode);
            // The saved value stays at 43400 despite the failed rollback.
            Assert.Equal(43400, bikes());
        }

        [Fact]
        public void CnpLayout_BecomesAPageWithMemberFiltersAndTheValuesOnColumns()
        {
            // A CNP layout: filter sets for rows and filters, a level on columns, and a set of
            // values as the measures.
            var page = Call("api/cnp/transformCnpLayoutToOrdinaryLayout", Connection + @", 'caption': 'Bikes by year', 'cubeName': '[Sales]',
                'rows': [ { 'uniqueName': '[Product].[Products]', 'type': 'hierarchy', 'filterSet': '{[Product].[Products].[Category].&[Bikes].Children}' } ],
                'columns': [ { 'uniqueName': '[Date].[Calendar].[Year]', 'type': 'level' } ],
                'filters': [ { 'uniqueName': '[Geography].[Geography].[Country]', 'type': 'level', 'filterSet': '{[Geography].[Geography].[Country].&[Germany]}' } ],
                'values': '{[Measures].[Sales Amount], [Measures].[Order Count]}'");

            Assert.Empty(page["someNotifications"]);
            var layout = page["layout"]["layout"];
            // The measures of values become the page's data, in the order given.
            Assert.Equal(new[] { "[Measures].[Sales Amount]", "[Measures].[Order Count]" }, layout["data"].Select(m => (string)m["uniqueName"]));
            // A values entry is added to the columns after the year level.
            Assert.Equal(new[] { "level", "values" }, layout["columns"].Select(c => (string)c["type"]));
            // The rows filter set becomes a selection tree: one root, Bikes as its only child, and
            // the two bikes selected beneath it.
            var bikes = layout["rows"][0]["filter"]["membersFilter"]["selectionNodes"].Single()["childNodes"].Single();
            Assert.Equal(new[] { "[Product].[Products].[Product].&[Mountain Bike]", "[Product].[Products].[Product].&[Road Bike]" },
                bikes["childNodes"].Where(n => (bool)n["selectedSelf"]).Select(n => (string)n["uniqueName"]));
            // Germany becomes the only selected child under the filter's root.
            Assert.Equal("[Geography].[Geography].[Country].&[Germany]",
                (string)layout["filters"][0]["filter"]["membersFilter"]["selectionNodes"].Single()["childNodes"].Single()["uniqueName"]);
        }

        [Fact]
        public void Cubes_AreListedOnAConnectionThatChecksOut()
        {
            // A catalog that doesn't exist still answers with success, as status 0 with the error
            // text; status 1 marks a good connection.
            var check = Call("api/olap/checkConnection", "'connection': 'Data Source=localhost;Catalog=Nope'");
            Assert.Equal(0, (int)check["status"]);
            Assert.Contains("'Nope' does not exist", (string)check["exception"]);
            Assert.Equal(1, (int)Call("api/olap/checkConnection", Connection)["status"]);

            var cube = Call("api/olap/getCubes", Connection).Single();
            // The caption is plain while the name is bracketed.
            Assert.Equal(new[] { "Sales", "[Sales]" }, new[] { (string)cube["caption"], (string)cube["name"] });
        }

        [Fact]
        public void Metadata_GroupsTheMeasuresAndNumbersTheTreeInOneRun()
        {
            var metadata = Call("api/olap/getMetadata", Connection + ", 'cubeName': '[Sales]'");
            var tree = metadata["treeMetadata"];

            // Measures under their group, by caption; ids run through measures, the KPI and its four
            // indicators, the set, then each dimension before its hierarchy and levels.
            Assert.Equal("Sales Facts", (string)tree[0]["caption"]);
            // Sales Amount takes id 0 and Order Count id 1, yet Order Count comes first by
            // caption.
            Assert.Equal(new[] { "1 Order Count", "0 Sales Amount" }, tree[0]["children"].Select(m => m["id"] + " " + m["caption"]));
            Assert.Equal(new[] { "2", "3 Value", "4 Goal", "5 Status", "6 Trend" },
                new[] { (string)tree[1]["id"] }.Concat(tree[1]["indicators"].Select(i => i["id"] + " " + i["caption"])));
            Assert.Equal("7 [Product].[Products]", tree[2]["id"] + " " + tree[2]["dimensions"].Single());
            // Product at 14 and Geography at 19 leave 15 to 18 for Product's hierarchy and its
            // levels, just as Date's 8 leaves 9 to 13 for Calendar and its four levels.
            Assert.Equal(new[] { "8 Date", "14 Product", "19 Geography" }, tree.Skip(3).Select(d => d["id"] + " " + d["caption"]));
            var calendar = tree[3]["hierarchies"].Single();
            Assert.Equal(new[] { "9 Calendar", "10 (All)", "11 Year", "12 Quarter", "13 Month" },
                new[] { calendar }.Concat(calendar["levels"]).Select(n => n["id"] + " " + n["caption"]));
            Assert.Equal("Sales Facts", (string)metadata["measureGroups"].Single()["name"]);

            // An unknown cube gives a server error whose body names the cube.
            var unknown = Post("api/olap/getMetadata", Connection + ", 'cubeName': '[Nope]'");
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
            Assert.Contains("can't find cube '[Nope]'", unknown.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Member_GivesItsPlaceAndTheAskedProperties_AlsoOfACalculatedMember()
        {
            var bike = Call("api/olap/getMember", Connection + @", 'cubeName': '[Sales]', 'uniqueName': '[Product].[Products].[Product].&[Road Bike]',
                'customMemberPropsUniqueNames': ['[Product].[Products].[Product].[Color]']");
            // levelDepth comes back as a number and is read here as a string; Road Bike is at
            // depth 2, under Bikes at 1 and All at 0.
            Assert.Equal(new[] { "Road Bike", "[Product].[Products].[Product]", "2", "[Product].[Products].[Category].&[Bikes]" },
                new[] { (string)bike["caption"], (string)bike["levelName"], (string)bike["levelDepth"], (string)bike["parentUniqueName"] });
            // Color is returned because it was asked for through customMemberPropsUniqueNames.
            Assert.Equal("Red", (string)bike["memberProperties"].Single(p => (string)p["name"] == "Color")["value"]);

            // The calculated member exists only in this request, and its caption is the name
            // without hierarchy or brackets.
            var calculated = Call("api/olap/getMember", Connection + @", 'cubeName': '[Sales]', 'uniqueName': '[Measures].[Double]',
                'calculatedMembers': [ { 'name': '[Measures].[Double]', 'expression': '[Measures].[Sales Amount] * 2' } ]");
            Assert.Equal("Double", (string)calculated["caption"]);
        }

        [Fact]
        public void CustomCalculationSet_GivesTheHierarchiesOfItsExpression()
        {
            var hierarchies = Call("api/olap/getHierarchiesForCustomCalculationSet", Connection + @", 'cubeName': '[Sales]', 'name': '[Years By Category]',
                'expression': '[Date].[Calendar].[Year].Members * [Product].[Products].[Category].Members'");

            // The hierarchies come in the order they appear in the expression.
            Assert.Equal(new[] { "[Date].[Calendar]", "[Product].[Products]" }, hierarchies.Values<string>());
        }

        [Fact]
        public void ActiveFilters_GetTheCaptionsOfTheirMembers_LongestNameFirst()
        {
            var captions = Call("api/olap/getCaptionsActiveFilters", Connection + @", 'mdxQuery': 'SELECT {[Product].[Products].[Category].&[Bikes],
                [Product].[Products].[Product].&[Helmet]} ON 0, [Geography].[Geography].[Country].&[Germany] ON 1 FROM [Sales]'");

            // The unique names are 44, 40 and 40 characters long, so Germany comes first; Bikes
            // and Helmet tie at 40.
            Assert.Equal(new[] { "[Geography].[Geography].[Country].&[Germany] Germany", "[Product].[Products].[Category].&[Bikes] Bikes",
                "[Product].[Products].[Product].&[Helmet] Helmet" }, captions.Select(c => c["Key"] + " " + c["Value"]));
        }

        [Fact]
        public void Errors_AMissingConnectionAndAMalformedQuery()
        {
            // Without a connection, the route fails with exactly this message as its body.
            var noConnection = Post("api/olap/transformStateToMdx", "'state': { 'cubeName': '[Sales]' }");
            Assert.Equal(HttpStatusCode.InternalServerError, noConnection.StatusCode);
            Assert.Equal("Connection is null.", noConnection.Content.ReadAsStringAsync().Result);

            // The set's closing brace is missing, and the reply is the parser's error text.
            var malformed = Post("api/olap/select", Connection + ", 'query': 'SELECT {[Measures].[Sales Amount] ON 0 FROM [Sales]'");
            Assert.Equal(HttpStatusCode.InternalServerError, malformed.StatusCode);
            Assert.StartsWith("Parser:", malformed.Content.ReadAsStringAsync().Result);

            // A set expression that ends in a dangling operator is also a server error.
            var malformedSet = Post("api/olap/getHierarchiesForCustomCalculationSet", Connection + @", 'cubeName': '[Sales]', 'name': '[Years]',
                'expression': '[Date].[Calendar].[Year].Members *'");
            Assert.Equal(HttpStatusCode.InternalServerError, malformedSet.StatusCode);
        }
    }
}
