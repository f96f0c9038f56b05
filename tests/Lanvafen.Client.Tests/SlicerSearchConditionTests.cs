using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class SlicerSearchConditionTests
    {
        private const string Level = "[Product].[Products].[Product]";

        /// <summary>
        /// The slicer's filter window: the conditions of FilterBuilderConditionsControl become the set
        /// that replaces the level's members in the slicer's queries, through the QueryProvider the
        /// slicer sets up.
        /// </summary>
        [Fact]
        public void SearchConditions_OfTheSlicerFilter_BecomeTheFilteredSetOfTheLevel()
        {
            var provider = new QueryProvider { Cube = "Sales", HierarchyUniqueName = "[Product].[Products]", LevelUniqueName = Level, UseCalculatedMembers = false };
            var conditions = new FilterOperationGroup { Operation = OperationTypes.OR };
            conditions.Operations.Add(new FilterOperation { PropertyName = "Caption", Condition = LabelFilterTypes.BeginWith, Value = "Mo\"u" });
            conditions.Operations.Add(new FilterOperation { PropertyName = "Color", Condition = LabelFilterTypes.NotBetween, Value = "Black", Value2 = "Red" });

            Assert.Equal("Filter(" + Level + ".MEMBERS, ((Left([Product].[Products].CurrentMember.Properties(\"Caption\"), 4) = \"Mo\"\"u\") OR " +
                "(([Product].[Products].CurrentMember.Properties(\"Color\") <= \"Black\") OR ([Product].[Products].CurrentMember.Properties(\"Color\") >= \"Red\"))))",
                provider.BuildSet_QuerySearchCondition(Level, conditions));

            // With every condition removed, the slicer keeps all the members of the level.
            Assert.Equal(Level + ".MEMBERS", provider.BuildSet_QuerySearchCondition(Level, new FilterOperationGroup()));
        }
    }
}
