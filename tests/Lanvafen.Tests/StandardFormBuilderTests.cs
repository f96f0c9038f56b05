using System.Linq;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Web.Olap;
using Xunit;

namespace Lanvafen.Tests
{
    public class StandardFormBuilderTests
    {
        private static CubeDefInfo SampleCube()
        {
            var service = new OlapDataService(false, new AdomdConnectionPool()) { Resolver = new ConnectionStringResolver() };
            return XmlSerializationUtility.XmlStr2Obj<CubeDefInfo>(service.GetCubeMetadata(
                new MetadataQuery { Connection = OlapCoreTests.SampleConnection, CubeName = "Sales", QueryType = MetadataQueryType.GetCubeMetadata }));
        }

        private static string Query(MdxLayoutWrapper layout)
        {
            return MdxQueryBuilder.Default.BuildQuery(new QueryBuilderParameters
            {
                CubeName = layout.CubeName,
                SubCube = layout.SubCubeGlobal,
                MdxDesignerSetting = layout.DesignerSetting,
                AreaWrappersRows = layout.Rows,
                AreaWrappersColumns = layout.Columns,
                AreaWrappersFilter = layout.Filters,
                AreaWrappersData = layout.Data,
                CalculatedMembers = layout.CalculatedMembers,
                CalculatedNamedSets = layout.CalculatedNamedSets
            });
        }

        /// <summary>
        /// The rating form as the analysis controls make it: the level and the measure from the service's metadata, the
        /// sort entry Caption as the MemberPropertyInfo they give, and the layout's query as the designer builds it.
        /// </summary>
        [Fact]
        public void RatingLayout_SortedByCaption_OrdersTheTopProductsByTheirCaptions()
        {
            var cube = SampleCube();
            var level = cube.GetHierarchy("[Product].[Products]").Levels.Single(l => l.UniqueName == "[Product].[Products].[Product]");

            var layout = StandardFormBuilder.BuildRatingAnalysisLayout(new MdxLayoutWrapper { CubeName = "Sales" },
                cube.GetMeasure("[Measures].[Sales Amount]"), level, 3, SubsetTypes.Top, new MemberPropertyInfo("Caption", "Caption"), SortTypes.Asc);
            var mdx = Query(layout);

            // The top 3 by sales (Road Bike, Mountain Bike, Helmet) ordered by caption; the rows come in the hierarchy's order.
            Assert.Contains("order([Топ], [Product].[Products].CurrentMember.Properties('Caption'), BAsc)", layout.CalculatedNamedSets.Last().Expression);
            var cellSet = DefaultQueryTransformEvaluatorTests.Run(mdx);
            Assert.Equal(new[] { "Mountain Bike", "Road Bike", "Helmet", "Остальные" }, DefaultQueryTransformEvaluatorTests.Captions(cellSet, 1));
            Assert.Equal(new[] { "15,600.00", "27,000.00", "720.00", "1,351.00" }, cellSet.Cells.Select(c => c.FormattedValue));
        }

        /// <summary>
        /// The ABC form shows each product's group beside its sales: A for the products that make the first 80% of
        /// them, C for those in the last 15%.
        /// </summary>
        [Fact]
        public void AbcLayout_ShowsTheGroupOfEachProduct()
        {
            var cube = SampleCube();
            var level = cube.GetHierarchy("[Product].[Products]").Levels.Single(l => l.UniqueName == "[Product].[Products].[Product]");
            var measure = cube.GetMeasure("[Measures].[Sales Amount]");

            var layout = StandardFormBuilder.BuildAbcAnalysisLayout(new MdxLayoutWrapper { CubeName = "Sales" },
                measure, level, 10, SubsetTypes.Top, measure, SortTypes.Desc, 80, 15);
            var cellSet = DefaultQueryTransformEvaluatorTests.Run(Query(layout));

            // Road Bike and Mountain Bike make 95% of the sales; the four others fall within the last 15%.
            Assert.Equal("Группа", DefaultQueryTransformEvaluatorTests.Captions(cellSet, 0).Last());
            Assert.Equal(new[] { "A", "A", "C", "C", "C", "C" }, cellSet.Cells.Select(c => c.FormattedValue).Where((value, i) => i % 7 == 6).Take(6));
        }
    }
}
