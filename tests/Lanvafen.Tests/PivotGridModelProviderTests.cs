/*
 * Runs one fixed MDX query against the Sample cube and checks the PivotGridModel that
 * PivotGridModelProvider builds from the resulting cell set. The checks cover header captions and
 * spans, drill depths, raw and formatted cell values, where the cells sit in the combined table,
 * sorting rows, and cell conditions that set colours. Execute makes a new connection and cell set
 * on each call, so the sort in one test doesn't reach another. The final Theory checks condition
 * matching on single values without running a query.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Lanvafen.Tests
{
    public class PivotGridModelProviderTests
    {
        private const string Connection = "Data Source=localhost;Catalog=Sample";

        // Years x measures on the columns; on the rows Bikes drilled down to its products, then Clothing.
        internal const string Query =
            "SELECT CrossJoin({[Date].[Calendar].[Year].&[2023], [Date].[Calendar].[Year].&[2024]}, " +
            "{[Measures].[Sales Amount], [Measures].[Order Count]}) ON 0, " +
            "{[Product].[Products].[Category].&[Bikes], [Product].[Products].[Category].&[Bikes].Children, " +
            "[Product].[Products].[Category].&[Clothing]} DIMENSION PROPERTIES PARENT_UNIQUE_NAME ON 1 " +
            "FROM [Sales] CELL PROPERTIES VALUE, FORMATTED_VALUE, FORMAT_STRING";

        /// <summary>
        /// Opens its own connection each time, and the query name "sales" is only used as the
        /// connection id.
        /// </summary>
        internal static CellSetDataProvider Execute()
        {
            var connection = new AdomdConnection(Connection);
            connection.Open();
            return new DefaultQueryExecuter(new ConnectionInfo("sales", Connection), connection)
                .GetCellSetDescriptionProvider(Query, DataReorganizationTypes.MergeHeader);
        }

        /// <summary>
        /// Only the first rows-header column is read. The rows axis holds one hierarchy, so that
        /// column has each row's member.
        /// </summary>
        private static string[] RowCaptions(PivotGridModel model)
        {
            return Enumerable.Range(0, model.rowRowsCount).Select(r => model.rowsMembers[r, 0].Caption).ToArray();
        }

        private static string[] RowValues(PivotGridModel model, int row)
        {
            return Enumerable.Range(0, model.colColumnsCount).Select(c => model.cellsData[row, c].Value).ToArray();
        }

        [Fact]
        public void Query_GivesAPivotModelWithHeaderSpansAndSums()
        {
            // The provider is disposed by the using block once its model is read.
            using (var provider = new PivotGridModelProvider(Execute(), false))
            {
                var model = provider.GetFullPivotGrid();

                Assert.Equal(new[] { "2023", "2024" }, new[] { model.columnsMembers[0, 0].Caption, model.columnsMembers[0, 2].Caption });
                // The year headers span two columns each: 2023 covers columns 0–1 and 2024 covers
                // 2–3, which is why 2024 is read at column 2.
                Assert.Equal(2, model.columnsMembers[0, 0].ColumnSpan);
                Assert.Equal(2, model.columnsMembers[0, 2].ColumnSpan);
                Assert.Equal("Order Count", model.columnsMembers[1, 3].Caption);
                Assert.Equal(new[] { "Bikes", "Mountain Bike", "Road Bike", "Clothing" }, RowCaptions(model));
                // The products drilled under Bikes have depth 1, and both categories have depth 0.
                Assert.Equal(new[] { 0, 1, 1, 0 }, Enumerable.Range(0, 4).Select(r => model.rowsMembers[r, 0].PivotDrillDepth));
                // The columns run 2023 Sales Amount, 2023 Order Count, 2024 Sales Amount, 2024
                // Order Count. Values are raw strings, and the formatted form is in DisplayValue.
                Assert.Equal(new[] { "24000", "17", "18600", "14" }, RowValues(model, 0));
                Assert.Equal(new[] { "6000", "5", "9600", "8" }, RowValues(model, 1));
                Assert.Equal(new[] { "660", "20", "515", "15" }, RowValues(model, 3));
                Assert.Equal("24,000.00", model.cellsData[0, 0].DisplayValue);
                // The combined PivotTable puts two header rows (years, then measures) and one
                // row-header column ahead of the cells. cellsData[0, 0] therefore sits at [0 + 2,
                // 0 + 1] = [2, 1].
                Assert.Equal(2, model.FixedRowSize);
                Assert.Equal(1, model.FixedColumnSize);
                Assert.Same(model.cellsData[0, 0], model.PivotTable[2, 1]);
            }
        }

        [Fact]
        public void SortingRows_MovesTheirCells_AndKeepsDrilledMembersUnderTheirParent()
        {
            var cellSet = Execute();
            // Sorting by descending Caption reorders each level separately: Clothing comes before
            // Bikes, and Road Bike before Mountain Bike. Both products stay under Bikes.
            cellSet.Sort("[Product].[Products]", new SortByPropertyDescriptor { Property = "Caption", Type = SortTypes.Desc });

            using (var provider = new PivotGridModelProvider(cellSet, false))
            {
                var model = provider.GetFullPivotGrid();

                Assert.Equal(new[] { "Clothing", "Bikes", "Road Bike", "Mountain Bike" }, RowCaptions(model));
                Assert.Equal(new[] { "660", "20", "515", "15" }, RowValues(model, 0));
                // Road Bike's row moves with it. Adding it to Mountain Bike gives Bikes' totals:
                // 6000 + 18000 = 24000 and 9600 + 9000 = 18600.
                Assert.Equal(new[] { "18000", "12", "9000", "6" }, RowValues(model, 2));
            }
        }

        [Fact]
        public void CellConditions_ColourTheCellsOfTheirMember()
        {
            // One condition on Sales Amount with Value1 10000 and a red background.
            var conditions = new List<CellConditionsDescriptorBase>
            {
                CellConditionsDescriptorBase.Deserialize(
                    "{\"MemberUniqueName\":\"[Measures].[Sales Amount]\",\"Conditions\":[{\"ConditionType\":6,\"Value1\":10000," +
                    "\"Appearance\":{\"BackColor\":{\"A\":255,\"R\":255,\"G\":0,\"B\":0}}}]}")
            };

            using (var provider = new PivotGridModelProvider(Execute(), false, conditions))
            {
                var model = provider.GetFullPivotGrid();

                // Bikes' 24000 meets the condition and gets the colour. Order Count cells belong
                // to another member, and Clothing's 660 doesn't meet it, so both keep a null
                // appearance.
                Assert.Equal(255, model.cellsData[0, 0].CellAppearance.BackColor.R);
                Assert.Null(model.cellsData[0, 1].CellAppearance);
                Assert.Null(model.cellsData[3, 0].CellAppearance);
            }
        }

        [Theory]
        [InlineData(CellConditionType.Between, 10, 20, 20, null, true)]
        [InlineData(CellConditionType.BetweenNotIncluding, 10, 20, 20, null, false)]
        [InlineData(CellConditionType.NotBetween, 10, 20, 5, null, true)]
        [InlineData(CellConditionType.Greater, 10, 0, 0.125, "Percent", true)]
        [InlineData(CellConditionType.NotEqual, 10, 0, double.NaN, null, false)]
        public void Conditions_CompareWhatTheCellShows(CellConditionType type, double value1, double value2, double value, string format, bool meets)
        {
            var descriptor = new CellConditionsDescriptorBase
            {
                Conditions = { new CellConditionBase { ConditionType = type, Value1 = value1, Value2 = value2 } }
            };

            Assert.Equal(meets, CellConditionsDescriptorBase.TestToConditions(value, format, descriptor).Any());
        }
    }
}
