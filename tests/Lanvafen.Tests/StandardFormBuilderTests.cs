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
        /// <summary>
        /// The rating form as the analysis controls make it: the level and the measure from the service's metadata, the
        /// sort entry Caption as the MemberPropertyInfo they give, and the layout's query as the designer builds it.
        /// </summary>
        [Fact]
        public void RatingLayout_SortedByCaption_OrdersTheTopProductsByTheirCaptions()
        {
            var service = new OlapDataService(false, new AdomdConnectionPool()) { Resolver = new ConnectionStringResolver() };
            var cube = XmlSerializationUtility.XmlStr2Obj<CubeDefInfo>(service.GetCubeMetadata(
                new MetadataQuery { Connection = OlapCoreTests.SampleConnection, CubeName = "Sales", QueryType = MetadataQueryType.GetCubeMetadata }));
            var level = cube.GetHierarchy("[Product].[Products]").Levels.Single(l => l.UniqueName == "[Product].[Products].[Product]");

            var layout = StandardFormBuilder.BuildRatingAnalysisLayout(new MdxLayoutWrapper { CubeName = "Sales" },
                cube.GetMeasure("[Measures].[Sales Amount]"), level, 3, SubsetTypes.Top, new MemberPropertyInfo("Caption", "Caption"), SortTypes.Asc);
            var mdx = MdxQueryBuilder.Default.BuildQuery(new QueryBuilderParameters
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

            // The top 3 by sales (Road Bike, Mountain Bike, Helmet) ordered by caption; the rows come in the hierarchy's order.
            Assert.Contains("order([Топ], [Product].[Products].CurrentMember.Properties('Caption'), BAsc)", layout.CalculatedNamedSets.Last().Expression);
            var cellSet = DefaultQueryTransformEvaluatorTests.Run(mdx);
            Assert.Equal(new[] { "Mountain Bike", "Road Bike", "Helmet", "Остальные" }, DefaultQueryTransformEvaluatorTests.Captions(cellSet, 1));
            Assert.Equal(new[] { "15,600.00", "27,000.00", "720.00", "1,351.00" }, cellSet.Cells.Select(c => c.FormattedValue));
        }
    }
}
