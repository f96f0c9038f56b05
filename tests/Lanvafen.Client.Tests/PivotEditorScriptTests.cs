/*
 * Tests the pivot editor's MDX and write-back: the select that MdxGenerator writes for a layout,
 * the UPDATE CUBE scripts that UpdateSource writes with and without a template, and how
 * SessionCommandProvider runs commands on a server reached at localhost, catalog Sample. Providers
 * serves the slicer and the parameters. ServerCommands runs each command on one connection,
 * records its text in Sent and raises the answer as an event, and can hold select answers back to
 * show that commands are queued. Cell and Layout build the editor's data that the scripts are
 * written from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.PivotEditor;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Lanvafen.Client.Tests
{
    // The write-back's answers come through thread-pool continuations, which the WCF host's test holds under Mono.
    [Collection("Thread pool")]
    public class PivotEditorScriptTests
    {
        /// <summary>
        /// One object serves both the slicer and the parameters; both collections start empty and
        /// the tests add to them in place.
        /// </summary>
        private class Providers : ISlicerProvider, IParamsProvider
        {
            public Providers()
            {
                Slicer = new Collection<MdxSliceItem>();
                Params = new Dictionary<string, string>();
            }

            public ICollection<MdxSliceItem> Slicer { get; private set; }

            public IDictionary<string, string> Params { get; private set; }
        }

        /// <summary>
        /// The editor's commands as the site's service runs them: on one connection to the server,
        /// each answer with the connection's session id; the commands are kept in the order they go out.
        /// </summary>
        private sealed class ServerCommands : IMdxCommandProvider, IDisposable
        {
            /// <summary>
            /// A single connection is shared by every command, so all answers carry the same
            /// session.
            /// </summary>
            private readonly AdomdConnection _connection = new AdomdConnection("Data Source=localhost;Catalog=Sample");
            private readonly DefaultQueryExecuter _executer;

            public ServerCommands()
            {
                // The connection is opened here and closed in Dispose, so each test uses the
                // server inside a using block.
                _connection.Open();
                _executer = new DefaultQueryExecuter(new ConnectionInfo("Sample", "Data Source=localhost;Catalog=Sample"), _connection);
                Sent = new List<string>();
            }

            /// <summary>
            /// The text of each select and update, recorded when it is sent, before its answer; the
            /// tests check the order of commands with it.
            /// </summary>
            public List<string> Sent { get; private set; }

            /// <summary>Keeps each select's answer back until Release gives it, as a slow server would.</summary>
            public bool Hold { get; set; }

            /// <summary>
            /// Held answers wait first in, first out; Release runs the oldest, and on an empty
            /// queue Dequeue throws InvalidOperationException.
            /// </summary>
            private readonly Queue<Action> _held = new Queue<Action>();

            public void Release()
            {
                _held.Dequeue()();
            }

            public event EventHandler<ExecuteQueryResultEventArgs> ExecuteSelectCompleted;
            public event EventHandler<MdxCommandResultEventArgs> ExecuteUpdateCompleted;
            /// <summary>
            /// The metadata event drops its handlers, since GetCubeMetadata is not supported here.
            /// </summary>
            public event EventHandler<GetCubeMetadataResultEventArgs> GetCubeMetadataCompleted { add { } remove { } }

            public void ExecuteSelect(string query, object state)
            {
                // Recorded at once even when the answer is held, so Sent shows what has gone out
                // to the server.
                Sent.Add(query);
                Action answer = () =>
                {
                    // The session id starts as the connection's and is passed by ref, so the
                    // answer carries whatever id the executer leaves.
                    string sessionId = _connection.SessionID, cellSet = null;
                    Exception error = null;
                    // Only an AdomdException turns into an error answer; any other exception goes
                    // to the caller.
                    try { cellSet = _executer.GetCellSetDescription(query, ref sessionId); }
                    catch (AdomdException e) { error = e; }
                    ExecuteSelectCompleted(this, error == null ? new ExecuteQueryResultEventArgs(cellSet, state, sessionId) : new ExecuteQueryResultEventArgs(error, state, sessionId));
                };
                // Hold is read when the select is sent, not when it is released.
                if (Hold)
                    _held.Enqueue(answer);
                else
                    answer();
            }

            /// <summary>
            /// Updates are never held: their answer is raised before ExecuteUpdate returns.
            /// </summary>
            public void ExecuteUpdate(string query, object state)
            {
                Sent.Add(query);
                string sessionId = _connection.SessionID;
                Exception error = null;
                try { _executer.ExecuteNonQuery(query, ref sessionId); }
                catch (AdomdException e) { error = e; }
                ExecuteUpdateCompleted(this, new MdxCommandResultEventArgs(error, state, sessionId));
            }

            public void ExecuteSelect(string connectionString, string query, object state) { throw new NotSupportedException(); }
            public void ExecuteUpdate(string connectionString, string query, object state) { throw new NotSupportedException(); }
            public void GetCubeMetadata(object state) { throw new NotSupportedException(); }
            public void GetCubeMetadata(string connectionString, string cubeName, object state) { throw new NotSupportedException(); }

            public void Dispose()
            {
                // Closes the shared connection opened in the constructor.
                _connection.Close();
            }
        }

        /// <summary>
        /// Bounds each wait, so an answer that never comes fails the test rather than hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// An edited cell as the editor keeps it: the measure and the members, each under its
        /// hierarchy's unique name (the member's first two names).
        /// </summary>
        private static UpdateClause Cell(string newValue, object oldValue, string measure, params string[] members)
        {
            // The key runs up to the second "].[": for "[Product].[Products].[Product].&[Road
            // Bike]" the first is at 8, the next at 19, so the key is the first 20 characters,
            // "[Product].[Products]". Two members of one hierarchy make ToDictionary throw.
            var tuple = members.ToDictionary(m => m.Substring(0, m.IndexOf("].[", m.IndexOf("].[") + 1) + 1));
            // The measure goes under "[Measures]", so no member may already use that key.
            tuple.Add("[Measures]", measure);
            return UpdateClause.Create(new UpdateClauseTuple(tuple), newValue, oldValue);
        }

        /// <summary>
        /// One hierarchy; member i is alone in position i.
        /// </summary>
        private static AxisData Axis(string hierarchy, params string[] members)
        {
            var axis = new AxisData();
            for (int i = 0; i < members.Length; i++)
            {
                axis.Members.Add(i, new MemberData { UniqueName = members[i], HierarchyUniqueName = hierarchy });
                var position = new PositionData();
                position.Members.Add(new PositionMemberData(i));
                axis.Positions.Add(position);
            }
            return axis;
        }

        /// <summary>
        /// Two measures on columns by two years on rows.
        /// </summary>
        private static CellSetData Layout()
        {
            // Measures on axis 0 (columns) and years on axis 1 (rows), with no cells: the tests
            // need only the positions.
            return new CellSetData(new[]
            {
                Axis("[Measures]", "[Measures].[Sales Amount]", "[Measures].[Order Count]"),
                Axis("[Date].[Calendar]", "[Date].[Calendar].[Year].&[2023]", "[Date].[Calendar].[Year].&[2024]"),
            }, null, new CellData[0]);
        }

        private static string Text(string script)
        {
            // Turns CRLF into LF so the expected strings need no carriage returns.
            return script.Replace("\r\n", "\n");
        }

        [Fact]
        public void PivotEditor_MdxGenerator_AsksForTheLayoutsAxesWithCalculatedMembersSubCubeAndSlicer()
        {
            var providers = new Providers();
            providers.Slicer.Add(new MdxSliceItem { MemberUniqueName = "[Geography].[Country].&[France]", HierarchyUniqueName = "[Geography].[Country]" });
            // A subselect and a calculated member are given, with the France slicer added just
            // above.
            var generator = new MdxGenerator("Sales", new SubSelectProvider("SELECT {[Product].[Products].[Category].&[Bikes]} ON 0 FROM [Sales]"), providers,
                new[] { new CalculatedMemberDesign { Name = "[Measures].[Margin]", Expression = "[Measures].[Sales Amount] * 0.1" } }, null);

            // Each axis asks for the same dimension properties.
            const string Properties = " DIMENSION PROPERTIES PARENT_UNIQUE_NAME, HIERARCHY_UNIQUE_NAME, CUSTOM_ROLLUP, UNARY_OPERATOR, KEY0";
            // The calculated member comes in WITH, each axis is a set of one-member tuples, the
            // subselect comes back laid out on lines rather than as given, the slicer becomes
            // WHERE, and the cell properties close the query.
            Assert.Equal(
                "WITH\nMEMBER [Measures].[Margin] AS [Measures].[Sales Amount] * 0.1\nSELECT\n" +
                "{([Measures].[Sales Amount]), ([Measures].[Order Count])}" + Properties + " ON 0,\n" +
                "{([Date].[Calendar].[Year].&[2023]), ([Date].[Calendar].[Year].&[2024])}" + Properties + " ON 1\n" +
                "FROM (SELECT\n{[Product].[Products].[Category].&[Bikes]} ON 0\nFROM [Sales])\n" +
                "WHERE ([Geography].[Country].&[France])\n" +
                "CELL PROPERTIES BACK_COLOR, FORE_COLOR, FONT_NAME, FONT_SIZE, FONT_FLAGS, FORMAT_STRING, VALUE, FORMATTED_VALUE, UPDATEABLE, ACTION_TYPE, CELL_ORDINAL",
                Text(generator.GetMdxForCells(Layout(), null)));
        }

        [Fact]
        public void PivotEditor_UpdateScript_WritesTheChangedCellsTuple_PlainOrThroughTheTemplate()
        {
            var providers = new Providers();
            // Order Count (column 1) of 2024 (row 1): ordinal 1 + 1 * 2.
            var cell = new CellData(Layout(), 3, new CellValueData(14, "14", null) { CanUpdateOverride = true });
            // One clause comes out for the one cell, and its new value is set after.
            var clause = UpdateClause.CreateDeleteClauses(new[] { cell }).Single();
            // The comma decimal "15,5" is written as 15.5 in the script.
            clause.NewValue = "15,5";

            // With no template and an empty slicer, the tuple is the measure, then the row member.
            Assert.Equal("UPDATE CUBE [Sales] SET\n([Measures].[Order Count], [Date].[Calendar].[Year].&[2024])=15.5\n",
                Text(new UpdateSource("[Sales]", providers, providers, null).GenerateTemplateUpdateScript(new[] { clause })));

            // The slicer's members join the tuple, and fill the template's hierarchy variables as the
            // parameters fill theirs.
            providers.Slicer.Add(new MdxSliceItem { MemberUniqueName = "[Geography].[Country].&[France]", HierarchyUniqueName = "[Geography].[Country]" });
            providers.Params.Add("weight", "[Measures].[Order Count]");
            // The slicer's member is appended after the cell's members.
            Assert.Equal("UPDATE CUBE [Sales] SET\n([Measures].[Order Count], [Date].[Calendar].[Year].&[2024], [Geography].[Country].&[France])=15.5\n",
                Text(new UpdateSource("[Sales]", providers, providers, null).GenerateTemplateUpdateScript(new[] { clause })));
            // The placeholders name hierarchies, newValue, oldValue and the weight parameter; the
            // expected script fills them with the cell's member, the slicer's member, 15.5, 14 and
            // the parameter's value.
            var template = "([Measures].[Order Count], <%[Date].[Calendar]%>, <%[Geography].[Country]%>) = <%newValue%> USE_WEIGHTED_ALLOCATION BY <%weight%> / <%oldValue%>";
            Assert.Equal("UPDATE CUBE [Sales] SET \n\n([Measures].[Order Count], [Date].[Calendar].[Year].&[2024], [Geography].[Country].&[France]) = 15.5 USE_WEIGHTED_ALLOCATION BY [Measures].[Order Count] / 14\n",
                Text(new UpdateSource("[Sales]", providers, providers, template).GenerateTemplateUpdateScript(new[] { clause })));
        }

        [Fact]
        public void PivotEditor_QueryDesignersUpdateTemplate_WritesTheEditedCellOnTheServer()
        {
            // Berlin on the filters, the products on the rows, the calendar on the columns and the
            // sales amount in the data area: the template that the query designer gives the editor.
            var berlin = new Hierarchy_AreaItemWrapper { UniqueName = "[Geography].[Geography]" };
            berlin.CompositeFilter.IsUsed = true;
            // Berlin is chosen by itself, so the template's filter is that one city.
            berlin.CompositeFilter.MembersFilter.SelectedInfo.Add(new MemberChoiceSettings(new MemberData { UniqueName = "[Geography].[Geography].[City].&[Berlin]" }, SelectStates.Selected_Self));
            // The update template that the query designer writes for this layout.
            var template = MdxQueryBuilder.Default.BuildUpdateScript(new QueryBuilderParameters
            {
                CubeName = "Sales",
                MdxDesignerSetting = new MDXDesignerSettingWrapper(),
                AreaWrappersFilter = new List<AreaItemWrapper> { berlin },
                AreaWrappersRows = new List<AreaItemWrapper> { new Hierarchy_AreaItemWrapper { UniqueName = "[Product].[Products]" } },
                AreaWrappersColumns = new List<AreaItemWrapper> { new Hierarchy_AreaItemWrapper { UniqueName = "[Date].[Calendar]" } },
                AreaWrappersData = new List<AreaItemWrapper> { new Measure_AreaItemWrapper { UniqueName = "[Measures].[Sales Amount]" } }
            });
            var providers = new Providers();
            using (var server = new ServerCommands())
            {
                // The provider runs its commands on the held server and writes its scripts from
                // the template.
                var commands = new SessionCommandProvider(server, new UpdateSource("[Sales]", providers, providers, template));

                // Road Bike sold 3,000.00 in Berlin in December 2023.
                Assert.True(commands.Update(new[] { Cell("3500,5", 3000d, "[Measures].[Sales Amount]", "[Product].[Products].[Product].&[Road Bike]", "[Date].[Calendar].[Month].&[2023-12]") }).Wait(Timeout));

                // Reads the cell back on the same connection that the update ran on; 3500.5 is the
                // "3500,5" written.
                var cells = commands.Select("SELECT [Measures].[Sales Amount] ON 0 FROM [Sales] WHERE ([Product].[Products].[Product].&[Road Bike], [Date].[Calendar].[Month].&[2023-12], [Geography].[Geography].[City].&[Berlin])").Result;
                Assert.Equal(3500.5, cells.Cells.Single().Value.Value);
            }
        }

        [Fact]
        public void PivotEditor_RefusedWriteBack_IsRolledBackBeforeTheNextSelect()
        {
            using (var server = new ServerCommands())
            {
                // No providers and no template, so the plain script is written.
                var commands = new SessionCommandProvider(server, new UpdateSource("[Sales]", null, null, null));

                // The server writes back leaf cells only, so a year's cell is refused.
                var update = commands.Update(new[] { Cell("100", 21000d, "[Measures].[Sales Amount]", "[Date].[Calendar].[Year].&[2024]") });
                // The update's task faults: its AggregateException wraps the server's
                // AdomdErrorResponseException.
                Assert.IsType<AdomdErrorResponseException>(Assert.Throws<AggregateException>(() => update.Wait(Timeout)).GetBaseException());

                Assert.True(commands.Select("SELECT [Measures].[Sales Amount] ON 0 FROM [Sales]").Wait(Timeout));
                // Only the first word of each command is compared: a begin before the update, and
                // a rollback after its refusal, ahead of the select.
                Assert.Equal(new[] { "begin", "UPDATE", "rollback", "SELECT" }, server.Sent.Select(q => q.Split(' ')[0]));
            }
        }

        [Fact]
        public void PivotEditor_Commands_GoToTheServerOneAtATime()
        {
            // Hold keeps the first select's answer back, so the second has to wait.
            using (var server = new ServerCommands { Hold = true })
            {
                var commands = new SessionCommandProvider(server, new UpdateSource("[Sales]", null, null, null));

                var first = commands.Select("SELECT [Measures].[Sales Amount] ON 0 FROM [Sales]");
                var second = commands.Select("SELECT [Measures].[Order Count] ON 0 FROM [Sales]");
                // The second select has not gone out while the first is unanswered.
                Assert.Single(server.Sent);

                // Answering the first lets the second go out, so two commands have been sent.
                server.Release();
                Assert.True(first.Wait(Timeout));
                Assert.Equal(2, server.Sent.Count);
                // Releases the second select's held answer.
                server.Release();
                Assert.True(second.Wait(Timeout));
            }
        }
    }
}
