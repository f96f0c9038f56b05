/*
 * Reads the Sample cube's metadata through OlapMetadataProvider over a live ADOMD connection. The
 * tests check the dimension, hierarchy, level, measure, measure group, KPI and named set
 * descriptions it builds, and that unknown names raise metadata errors. CreateProvider opens a new
 * connection for each provider and gives it a fresh GUID as its connection id. The cube name is
 * passed bracketed to SerializeCubeMetadata and bare to the other calls.
 */
using System;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Exceptions;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Lanvafen.Tests
{
    public class OlapMetadataProviderTests
    {
        private const string Connection = "Data Source=localhost;Catalog=Sample";

        /// <summary>
        /// The connection is opened before the provider gets it, and each call gives the provider
        /// its own connection and id.
        /// </summary>
        private static OlapMetadataProvider CreateProvider()
        {
            var connection = new AdomdConnection(Connection);
            connection.Open();
            return new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), Connection), connection);
        }

        [Fact]
        public void CubeMetadata_HoldsTheDimensionsHierarchiesLevelsAndMeasures()
        {
            // The metadata goes out to a string and back through CubeDefInfo.Deserialize, so the
            // assertions also cover its serialisation.
            var cube = CubeDefInfo.Deserialize(CreateProvider().SerializeCubeMetadata("[Sales]", MetadataQueryType.GetCubeMetadata));

            Assert.True(cube.IsLoaded);
            Assert.Equal(new[] { "[Measures]", "[Date]", "[Product]", "[Geography]" }, cube.Dimensions.Select(d => d.UniqueName));
            Assert.Equal(DimensionInfoTypeEnum.Measures, cube.Dimensions[0].DimensionType);
            var calendar = cube.Dimensions[1].Hierarchies.Single();
            Assert.Equal("[Date].[Calendar]", calendar.UniqueName);
            Assert.Equal(HierarchyInfoOrigin.UserHierarchy, calendar.HierarchyOrigin);
            Assert.Equal(new[] { "(All)", "Year", "Quarter", "Month" }, calendar.Levels.Select(l => l.Name));
            Assert.Equal(LevelInfoTypeEnum.All, calendar.Levels[0].LevelType);
            // Level numbers count from the (All) level at 0 down to Month at 3.
            Assert.Equal(new[] { 0, 1, 2, 3 }, calendar.Levels.Select(l => l.LevelNumber));
            // Quarter has 8 members: 2 years × 4 quarters.
            Assert.Equal(8, calendar.Levels[2].MemberCount);
            Assert.Equal(new[] { "[Measures].[Sales Amount]", "[Measures].[Order Count]" }, cube.Measures.Select(m => m.UniqueName));
            Assert.All(cube.Measures, m => Assert.Equal("Sales Facts", m.MeasureGroup));
            var group = cube.MeasureGroups.Single();
            Assert.Equal(new[] { "[Date]", "[Product]", "[Geography]" }, group.Dimensions);
            Assert.Equal(new[] { "Sales Target" }, group.Kpis);
            Assert.Equal("[Measures].[Sales Amount]", cube.Kpis.Single().Custom_KpiValue);
            Assert.Equal("[Product].[Products]", cube.GetNamedSet("Bike Products").Properties.Single(p => p.Name == "DIMENSIONS").Value);
        }

        [Fact]
        public void NamedSets_AreLeftOutOnlyWhenAskedTo()
        {
            var provider = CreateProvider();

            // AllWithoutNamedSets drops the cube's one named set, while Full keeps it.
            Assert.Empty(provider.GetCubeMetadata("Sales", MetadataQueryType.AllWithoutNamedSets).NamedSets);
            Assert.Single(provider.GetCubeMetadata("Sales", MetadataQueryType.Full).NamedSets);
        }

        [Fact]
        public void LevelsAndTheirProperties_AreFoundByHierarchyAlone()
        {
            var provider = CreateProvider();

            // Passing null for the second argument and only the hierarchy gives the non-system
            // properties of its levels. Adding a level name narrows the result to that level,
            // indexed by property name.
            var properties = provider.GetLevelProperties("Sales", null, "[Product].[Products]");
            var productLevel = provider.GetLevelProperties("Sales", null, "[Product].[Products]", "[Product].[Products].[Product]");

            Assert.Equal(new[] { "Color", "ListPrice" }, properties.Select(p => p.Name));
            Assert.All(properties, p => Assert.False(p.IsSystem));
            Assert.Equal("[Product].[Products].[Product].[Color]", productLevel["Color"].UniqueName);
            // Products has three levels.
            Assert.Equal(3, provider.GetLevels("Sales", null, "[Product].[Products]").Count);
        }

        [Fact]
        public void UnknownCubeOrDimension_IsAMetadataError()
        {
            var provider = CreateProvider();

            // An unknown cube and an unknown dimension both raise the same metadata exception
            // type.
            Assert.Throws<OlapMetadataResponseException>(() => provider.GetCubeMetadata("Budget", MetadataQueryType.Full));
            Assert.Throws<OlapMetadataResponseException>(() => provider.GetDimension("Sales", "[Customer]"));
        }
    }
}
