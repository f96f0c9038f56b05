/*
 * Checks how QueryTransform merges member actions as they are added, and how
 * DefaultQueryTransformEvaluator turns the actions left over into MDX for the years query. Member
 * builds a Year member of the Calendar hierarchy on the rows axis. The ancestors passed to it
 * count as part of which member it is.
 */
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;
using Xunit;

namespace Lanvafen.Tests
{
    public class QueryTransformTests
    {
        private const string Calendar = "[Date].[Calendar]";

        private static ActionMemberInfo Member(string key, params ActionMemberInfo[] ancestors)
        {
            // The level name is always "Year" at depth 1, and only the key and the ancestors
            // change.
            return new ActionMemberInfo(AxisType.Rows, "[Date].[Calendar].[Year].&[" + key + "]", Calendar, "Year", 1, ancestors);
        }

        [Fact]
        public void ConsecutiveActionsOnTheSameMemberCancelOrMerge()
        {
            var transform = new QueryTransform();
            transform.AddAction(new MemberActionExpand(Member("2023")));
            transform.AddAction(new MemberActionCollapse(Member("2023")));
            // An expand followed by a collapse of the same member leaves no action at all.
            Assert.Empty(transform.MemberActions);

            transform.AddAction(new MemberActionCollapse(Member("2023")));
            transform.AddAction(new MemberActionExpand(Member("2023")));
            Assert.Empty(transform.MemberActions);

            transform.AddAction(new MemberActionDrillDown(Member("2023"), DrillDownMode.Full));
            transform.AddAction(new MemberActionDrillDown(Member("2023"), DrillDownMode.Base));
            // Two drill-downs in a row merge into one action, and the Base mode sets HideSelf on
            // it.
            Assert.True(((MemberActionDrillDown)transform.MemberActions.Single()).HideSelf);

            // The same member under another ancestor is another member, and only the last action is compared.
            var underAll = Member("2023", new ActionMemberInfo(AxisType.Rows, "[Date].[Calendar].[All]", Calendar, "(All)", 0, new ActionMemberInfo[0]));
            transform.AddAction(new MemberActionExpand(underAll));
            transform.AddAction(new MemberActionCollapse(Member("2023")));
            transform.AddAction(new MemberActionExpand(Member("2024")));
            transform.AddAction(new MemberActionCollapse(underAll));
            // The drill-down plus four more: neither pair of actions on the same member is
            // adjacent, so none of them cancel, giving 1 + 4 = 5.
            Assert.Equal(5, transform.MemberActions.Count());
        }

        [Fact]
        public void AnExpandAndALaterCollapseOfTheSameTupleCancelInTheQuery()
        {
            var transform = new QueryTransform();
            transform.AddAction(new MemberActionExpand(Member("2023")));
            transform.AddAction(new MemberActionExpand(Member("2024")));
            transform.AddAction(new MemberActionCollapse(Member("2023")));

            var mdx = new DefaultQueryTransformEvaluator(QueryBuilderKind.Improved).ApplyTransform(
                "SELECT {[Measures].[Sales Amount]} ON 0, [Date].[Calendar].[Year].Members ON 1 FROM [Sales]", transform);

            // With 2023's expand cancelled, the query expands only 2024, and it does so without a
            // Descendants call.
            Assert.DoesNotContain("Descendants", mdx);
            Assert.Equal(new[] { "2023", "2024", "Q1 2024", "Q2 2024", "Q3 2024", "Q4 2024" },
                DefaultQueryTransformEvaluatorTests.Captions(DefaultQueryTransformEvaluatorTests.Run(mdx), 1));
        }
    }
}
