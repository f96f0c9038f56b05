/*
 * Checks that MdxQueryBuilder turns the filters held by a rows hierarchy's composite filter into
 * nested subselects of the query. Query builds the parameters of a layout with one hierarchy on
 * rows and one measure in the data area. DataFilter fills all three data filters of one
 * Filter_FilterWrapper, so CurrentFilter alone decides which of them the query shows. The test
 * compares fragments of the MDX text, so the spacing in the expected strings matters.
 */
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class FilterMdxTests
    {
        /// <summary>
        /// Both names appear in the wrappers and in the expected MDX, so a change here changes both
        /// sides.
        /// </summary>
        private const string Products = "[Product].[Products]";
        private const string Sales = "[Measures].[Sales Amount]";

        /// <summary>
        /// The query of a layout with the products on rows, filtered as the filter builder leaves the
        /// composite filter (the three data filters filled, CurrentFilter the one chosen).
        /// </summary>
        private static string Query(Composite_FilterWrapper filter)
        {
            // The filter rides on the rows item, so its subselects go around the rows' set.
            var products = new Hierarchy_AreaItemWrapper { UniqueName = Products, CompositeFilter = filter };
            // The filter area, calculated members and named sets are given as empty lists.
            return MdxQueryBuilder.Default.BuildQuery(new QueryBuilderParameters
            {
                CubeName = "Sales",
                MdxDesignerSetting = new MDXDesignerSettingWrapper(),
                AreaWrappersRows = new List<AreaItemWrapper> { products },
                AreaWrappersColumns = new List<AreaItemWrapper> { new Values_AreaItemWrapper() },
                AreaWrappersData = new List<AreaItemWrapper> { new Measure_AreaItemWrapper { UniqueName = Sales } },
                AreaWrappersFilter = new List<AreaItemWrapper>(),
                CalculatedMembers = new List<CalcMemberInfo>(),
                CalculatedNamedSets = new List<CalculatedNamedSetInfo>()
            });
        }

        private static Composite_FilterWrapper DataFilter(FilterFamilyTypes current)
        {
            // Both the composite and the inner filter are marked used, as the filter builder
            // leaves them.
            var filter = new Composite_FilterWrapper { IsUsed = true };
            // All three filters carry different values, so each expected fragment can only come
            // from the one that CurrentFilter picks.
            filter.Filter = new Filter_FilterWrapper
            {
                IsUsed = true,
                CurrentFilter = current,
                TopFilter = new Top_FilterWrapper { FilterType = TopFilterTypes.Bottom, Count = 3, FilterTarget = TopFilterTargetTypes.Percent, MeasureUniqueName = Sales },
                ValueFilter = new Value_FilterWrapper { FilterType = ValueFilterTypes.Between, Num1 = 1.5, Num2 = 20, MeasureUniqueName = Sales },
                LabelFilter = new Label_FilterWrapper { FilterType = LabelFilterTypes.NotBeginWith, Text1 = "Bi", LevelPropertyName = "Caption" }
            };
            return filter;
        }

        [Fact]
        public void LabelValueAndTopFilters_OfTheFilterEditors_BecomeTheSubselectsOfTheirRows()
        {
            // The set that each data filter works on: the members of the hierarchy's first level.
            const string Members = Products + ".Levels(0).Members";
            // Bottom with the Percent target and a count of 3 gives BottomPercent over the set, by
            // the measure.
            Assert.Contains("(SELECT { BottomPercent(" + Members + ", 3, " + Sales + ")} on COLUMNS", Query(DataFilter(FilterFamilyTypes.Top)));
            // Between 1.5 and 20 becomes >= and <= joined by AND; the two spaces after the comma
            // are expected verbatim.
            Assert.Contains("(SELECT { Filter(" + Members + ",  (" + Sales + " >= 1.5 AND " + Sales + " <= 20))} on COLUMNS",
                Query(DataFilter(FilterFamilyTypes.Value)));
            // NotBeginWith "Bi" compares the left 2 characters of the Caption property, 2 being
            // the length of "Bi", with <>.
            Assert.Contains("(SELECT { Filter(" + Members + ", (Left(" + Products + ".CurrentMember.Properties(\"Caption\"), 2) <> \"Bi\"))} on COLUMNS",
                Query(DataFilter(FilterFamilyTypes.Label)));

            // The level filter editor's rows: a top filter on a level, and an OR group of a label and
            // a value filter on the whole hierarchy.
            var level = new LevelFilter_FilterWrapper { Level = new LevelInfo { UniqueName = Products + ".[Category]", LevelNumber = 1 } };
            // A level filter on Category (level number 1) with Top 2 Items; the expected MDX runs
            // TopCount over the non-empty children of each first-level member inside Generate.
            level.Filters.Add(new Top_FilterWrapper { FilterType = TopFilterTypes.Top, Count = 2, FilterTarget = TopFilterTargetTypes.Items, MeasureUniqueName = Sales });
            // A LevelFilter_FilterWrapper with no Level: the expected MDX filters
            // [Product].[Products].Members, the whole hierarchy.
            var hierarchy = new LevelFilter_FilterWrapper();
            hierarchy.Filters.Add(new LogicalOperation_FilterWrapper
            {
                Operation = OperationTypes.OR,
                Filters =
                {
                    new Label_FilterWrapper { FilterType = LabelFilterTypes.Contain, Text1 = "e", LevelPropertyName = "Name" },
                    new Value_FilterWrapper { FilterType = ValueFilterTypes.Greater, Num1 = 100, MeasureUniqueName = Sales }
                }
            });
            // The level filter comes first in Filters and its subselect is the outermost in the
            // expected text, then the hierarchy's, then the plain members.
            var levelFilters = new Composite_FilterWrapper { IsUsed = true, Filters = { level, hierarchy } };
            // Carriage returns are stripped so the \n of the expected text matches either kind of
            // line end.
            var mdx = Query(levelFilters).Replace("\r", string.Empty);
            // Contain "e" on Name becomes InStr(1, ..., "e") > 0, Greater 100 becomes > 100, and
            // the OR group joins the two.
            Assert.Contains("(SELECT {Generate(" + Members + ", TopCount(Filter(" + Products + ".CurrentMember.Children, Not IsEmpty(" + Sales + ")), 2, " + Sales + "))} on COLUMNS\n FROM " +
                "\n(SELECT { Filter(" + Products + ".Members, ((InStr(1, " + Products + ".CurrentMember.Properties(\"Name\"), \"e\") > 0) OR  (" + Sales + " > 100)))} on COLUMNS\n FROM " +
                "\n(SELECT {" + Members + "} on COLUMNS", mdx);
        }
    }
}
