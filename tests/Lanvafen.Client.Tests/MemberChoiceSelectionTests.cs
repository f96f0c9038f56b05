/*
 * Drives MemberChoiceSelection through checks of single members and of a whole level, and after
 * each step compares the MDX set that GetSet writes, IsSelected and the GetSelectedInfo tree.
 * Member builds a member whose unique name is its level's name plus .&[key]. The steps build on
 * one another, so their order matters.
 */
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class MemberChoiceSelectionTests
    {
        private const string Category = "[Product].[Products].[Category]";
        private const string Product = "[Product].[Products].[Product]";

        private static MemberData Member(string level, string key)
        {
            // Member(Category, "Bikes") gives "[Product].[Products].[Category].&[Bikes]" with the
            // caption "Bikes".
            return new MemberData { UniqueName = level + ".&[" + key + "]", Caption = key, LevelName = level, HierarchyUniqueName = "[Product].[Products]" };
        }

        [Fact]
        public void MemberChoice_SelectionGivesTheSetOfItsMembersAndLevels_LessTheMembersTakenOut()
        {
            var selection = new MemberChoiceSelection();
            var bikes = Member(Category, "Bikes");
            var clothing = Member(Category, "Clothing");
            var roadBike = Member(Product, "Road Bike");
            var helmet = Member(Product, "Helmet");
            var products = new LevelInfo { UniqueName = Product, Caption = "Product", ParentHirerachyId = "[Product].[Products]" };
            // Nothing chosen gives the empty set "{}".
            Assert.Equal("{}", selection.GetSet());

            // Included one by one.
            selection.SetSelected(bikes, true);
            selection.SetSelected(clothing, true);
            selection.SetSelected(helmet, true);
            // Unchecking Clothing takes it out again; the two left stay in the order they were
            // checked.
            selection.SetSelected(clothing, false);
            Assert.Equal("{[Product].[Products].[Category].&[Bikes], [Product].[Products].[Product].&[Helmet]}", selection.GetSet());

            // A whole level takes the place of its members chosen one by one; unchecking a member
            // of it takes that member out.
            selection.SetLevelSelected(products, true);
            // Unchecking a member of a level that is chosen whole puts it in the second set of
            // Except.
            selection.SetSelected(roadBike, false);
            Assert.Equal("Except({[Product].[Products].[Category].&[Bikes], [Product].[Products].[Product].Members}, {[Product].[Products].[Product].&[Road Bike]})", selection.GetSet());
            // Helmet counts as selected through its level, though its own entry is gone from the
            // set.
            Assert.True(selection.IsSelected(helmet));
            Assert.False(selection.IsSelected(roadBike));
            Assert.False(selection.IsSelected(clothing));

            var info = selection.GetSelectedInfo();
            // Two entries: Bikes by itself and the Product level, which holds Road Bike as an
            // excluded child.
            Assert.Equal(new[] { bikes.UniqueName, Product }, info.Select(s => s.UniqueName));
            Assert.Equal(new[] { SelectStates.Selected_Self, SelectStates.Selected_Level }, info.Select(s => s.SelectState).ToArray());
            Assert.Same(bikes, info[0].Info);
            Assert.Equal(roadBike.UniqueName, info[1].Children.Single().UniqueName);
            Assert.Equal(SelectStates.Excluded, info[1].Children.Single().SelectState);

            // Put back, then the level dropped with what was chosen in it.
            selection.SetSelected(roadBike, true);
            // Checking Road Bike again empties the exclusions, so Except is dropped altogether.
            Assert.Equal("{[Product].[Products].[Category].&[Bikes], [Product].[Products].[Product].Members}", selection.GetSet());
            selection.SetSelected(roadBike, false);
            selection.SetLevelSelected(products, false);
            // Dropping the level also drops Helmet, chosen in it earlier, leaving Bikes alone.
            Assert.Equal("{[Product].[Products].[Category].&[Bikes]}", selection.GetSet());
            // With only Bikes left, the selection counts as a single selection.
            Assert.True(MemberChoiceSettings.IsSingleSelection(selection.GetSelectedInfo()));
        }
    }
}
