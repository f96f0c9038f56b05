/*
 * Builds a readable, localized description of the filters active on a hierarchy or level, along
 * with the member and measure unique names those filters use. Both Parse overloads keep only the
 * parts of the CompositeFilter whose IsUsed flag is set, pass them to ParseFilters, and then set
 * the hierarchy unique name on the result. ParseFilters combines three sources: member-tree text
 * from the recursive ParseMembers, text from a label, top or value filter, and per-level
 * smart-filter text, where ParseSmartGroup renders each filter group. The texts are joined with
 * the localized "and", and Template stays the localized "All" when none of them produces text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using Lanvafen.Analytics.WebViewer.Olap.MemberChoice;
using System.Web.WebPages;
using System.Resources;
using Lanvafen.Analytics.PivotGrid.Resource.AdditionallyClient;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
    /// <summary>
    /// Holds the parse result. Template is the display text, UniqueNames lists the members named in
    /// the tree text, and MeasureUniqueNames lists the measures used by top, value and smart
    /// filters.
    /// </summary>
    public class FilterDescriptionModel
    {
        public List<string> CaptionPrefixes { get; set; }

        public string Template { get; set; }

        public string HierarchyUniqueName { get; set; }

        public List<string> UniqueNames { get; set; }

        public List<string> MeasureUniqueNames { get; set; }
    }

    public static class FilterParser
    {
        /// <summary>
        /// rm supplies most of the labels; clientRM is used only for the level-caption format
        /// string.
        /// </summary>
        private static readonly ResourceManager rm = Lanvafen.AgOlap.Localization.ResourceManager;
        private static readonly ResourceManager clientRM = ClientLocalization.ResourceManager;

        public static FilterDescriptionModel Parse(Hierarchy hierarchy)
        {
            List<MemberChoiceTreeNode> treeMembersFilter = null;
            DataFilter customFilter = null;
            CompositeFilter filter = hierarchy.Filter;
            SmartDataFilter smartCustomFilter = null;

            // Any part whose IsUsed flag is false stays null, and ParseFilters treats a null part
            // as absent.
            if (filter.MembersFilter.IsUsed)
            {
                treeMembersFilter = filter.MembersFilter.SelectionNodes;
            }
            if (filter.CustomFilter.IsUsed)
            {
                customFilter = filter.CustomFilter;
            }
            if (filter.SmartCustomFilter.IsUsed)
            {
                smartCustomFilter = filter.SmartCustomFilter;
            }

            var result = ParseFilters(customFilter, smartCustomFilter, treeMembersFilter);

            // This is set after parsing because ParseFilters receives only the filter parts and
            // has no hierarchy to name.
            result.HierarchyUniqueName = hierarchy.UniqueName;

            return result;
        }

        public static FilterDescriptionModel Parse(Level level)
        {
            List<MemberChoiceTreeNode> treeMembersFilter = null;
            DataFilter customFilter = null;
            CompositeFilter filter = level.Filter;
            SmartDataFilter smartCustomFilter = null;

            if (filter.MembersFilter.IsUsed)
            {
                treeMembersFilter = filter.MembersFilter.SelectionNodes;
            }
            if (filter.CustomFilter.IsUsed)
            {
                customFilter = filter.CustomFilter;
            }
            if (filter.SmartCustomFilter.IsUsed)
            {
                smartCustomFilter = filter.SmartCustomFilter;
            }

            var result = ParseFilters(customFilter, smartCustomFilter, treeMembersFilter);

            // A level reports the unique name of its parent hierarchy, so the result carries a
            // hierarchy name for both overloads.
            result.HierarchyUniqueName = level.ParentHirerachyId;

            return result;
        }

        private static FilterDescriptionModel ParseFilters(DataFilter customFilter, SmartDataFilter smartCustomFilter, List<MemberChoiceTreeNode> treeMembersFilter)
        {
            // Template starts as the localized "All", so it still shows that label when no filter
            // produces any text.
            var result = new FilterDescriptionModel { Template = rm.GetString("All") };

            var uniqueNames = new List<string>();
            var measureUniqueNames = new List<string>();

            string customFilterName = null;
            string treeFilterName = null;

            if (treeMembersFilter != null)
            {
                // The member-tree text is built first, but it goes last in the final template.
                treeFilterName = ParseMembers(treeMembersFilter, ref uniqueNames, false);
            }

            if (customFilter != null)
            {
                // Only label, top and value filters are handled here; any other CurrentDataFilter
                // throws NotImplementedException.
                switch (customFilter.CurrentDataFilter)
                {
                    case DataFilterType.Label:
                        customFilterName = customFilter.LabelFilter.Parse();
                        break;
                    case DataFilterType.Top:
                        customFilterName = customFilter.TopFilter.Parse();
                        // Top and value filters add their measure to measureUniqueNames; label
                        // filters add none.
                        measureUniqueNames.Add(customFilter.TopFilter.MeasureUniqueName);
                        break;
                    case DataFilterType.Value:
                        customFilterName = customFilter.ValueFilter.Parse();
                        measureUniqueNames.Add(customFilter.ValueFilter.MeasureUniqueName);
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }

            if (smartCustomFilter != null && smartCustomFilter.IsUsed)
            {
                // Each smart-filter level adds "caption (conditions)" to customFilterName, and
                // joins it to any earlier text with the localized "And".
                foreach (var level in smartCustomFilter.Levels)
                {
                    var levelCaption = "";
                    var filterCaption = "";

                    // A level entry with no Level applies to the whole hierarchy, so it gets the
                    // hierarchy label instead of a level caption.
                    if (level.Level == null)
                    {
                        levelCaption = rm.GetString("Filter_Label_HierarchyHasFilter");
                    }
                    else
                    {
                        levelCaption = string.Format(clientRM.GetString("Filter_Label_LevelHasFilter"), level.Level.Caption);
                    }

                    var filterGroups = level.Filters.OfType<FilterGroupDescription>().ToList();
                    var topFilters = level.Filters.OfType<TopFilter>().ToList();

                    // Only the first top filter and the first filter group of a level are
                    // described. When both exist, the top text is followed by the "from filter
                    // group" label and then the group text.
                    if (topFilters.Count > 0)
                    {
                        var topFilter = topFilters[0];
                        var filter = topFilter as TreeNodeFilterDescription;
                        measureUniqueNames.Add(topFilter.MeasureUniqueName);
                        filterCaption += filter.Parse();

                        if (filterGroups.Count > 0)
                        {
                            filterCaption = filterCaption + " " + rm.GetString("Filter_Label_fromFilterGroupLabel");
                        }
                    }
                    if (filterGroups.Count > 0)
                    {
                        var filter = filterGroups[0];
                        filterCaption += ParseSmartGroup(filter, ref measureUniqueNames);
                    }

                    // For example, with label-filter text "L" and two smart levels, the result
                    // reads "L And Level1 (...) And Level2 (...)", with the "And" label localized.
                    if (!String.IsNullOrEmpty(customFilterName))
                    {
                        customFilterName += string.Format(" {0} ", rm.GetString("Filter_Label_And"));
                    }
                    else
                    {
                        // A null customFilterName becomes an empty string, so the concatenation
                        // below starts from empty text.
                        customFilterName = "";
                    }
                    customFilterName += (levelCaption + " (" + filterCaption + ")");
                }

            }

            // The custom and smart text comes first and the tree text last; when only one of them
            // is non-empty, it is used alone.
            if (!String.IsNullOrEmpty(customFilterName) && !String.IsNullOrEmpty(treeFilterName))
            {
                result.Template = customFilterName + " " + rm.GetString("Filter_Label_And") + " " + treeFilterName;
            }
            else if (!String.IsNullOrEmpty(treeFilterName))
            {
                result.Template = treeFilterName;
            }
            else if (!String.IsNullOrEmpty(customFilterName))
            {
                result.Template = customFilterName;
            }

            result.UniqueNames = uniqueNames;
            result.MeasureUniqueNames = measureUniqueNames;

            return result;
        }

        /// <summary>
        /// Walks a member-choice tree depth first and returns its description, adding to
        /// uniqueNames each node that produced text. includeInParent is true when an ancestor
        /// already selected this branch, and then the text is worded as include or exclude relative
        /// to that ancestor. At the top level a node yields text only when its Self, Children or
        /// Descendants flag is set.
        /// </summary>
        private static string ParseMembers(List<MemberChoiceTreeNode> treeMembersFilter, ref List<string> uniqueNames, bool includeInParent)
        {
            var filterName = "";
            bool includeChildren;
            string childFilterName;
            foreach (var treeFilter in treeMembersFilter)
            {
                var memberName = "";
                // Self, Children and Descendants are nullable flags, and each test below treats
                // null the same as false.
                if (treeFilter.Self != null && treeFilter.Self == true)
                {
                    memberName = treeFilter.UniqueName;
                    if (includeInParent)
                    {
                        memberName = string.Format(" {0}, {1}", rm.GetString("ActiveFiltersPanel_include"), memberName);
                    }
                }
                else if (treeFilter.Self == null || treeFilter.Self == false)
                {
                    if (includeInParent)
                    {
                        memberName = string.Format(" {0} {1}", rm.GetString("ActiveFiltersPanel_exclude"), treeFilter.UniqueName);
                    }
                }
                // The Children and Descendants blocks overwrite memberName instead of adding to
                // it, so the last block that sets text decides the result.
                if (treeFilter.Children != null && treeFilter.Children == true)
                {
                    if (treeFilter.Self != null && treeFilter.Self == true)
                    {
                        memberName = string.Format("{0} {1}", treeFilter.UniqueName, rm.GetString("ActiveFiltersPanel_andItsChildren"));
                    }
                    else
                    {
                        memberName = string.Format("{0} {1}", rm.GetString("ActiveFiltersPanel_children"), treeFilter.UniqueName);
                    }
                    if (includeInParent)
                    {
                        memberName = string.Format(" {0} {1}", rm.GetString("ActiveFiltersPanel_include"), memberName);
                    }
                }
                else if (treeFilter.Children == null || treeFilter.Children == false)
                {
                    if (includeInParent)
                    {
                        if (treeFilter.Self == null || treeFilter.Self == false)
                        {
                            memberName = string.Format(" {0} {1} {2}", rm.GetString("ActiveFiltersPanel_exclude"), treeFilter.UniqueName, rm.GetString("ActiveFiltersPanel_andItsChildren"));
                        }
                        else
                        {
                            memberName = string.Format(" {0} {1} {2}", rm.GetString("ActiveFiltersPanel_exclude"), rm.GetString("ActiveFiltersPanel_children"), treeFilter.UniqueName);
                        }
                    }
                }
                // For example, with includeInParent true, Self true, and Children and Descendants
                // false, memberName goes from "include, X" to "exclude children X" and ends as
                // "exclude descendants X", with the words localized.
                if (treeFilter.Descendants != null && treeFilter.Descendants == true)
                {
                    if (treeFilter.Self != null && treeFilter.Self == true)
                    {
                        memberName = string.Format("{0} {1}", treeFilter.UniqueName, rm.GetString("ActiveFiltersPanel_andItsDescendants"));
                    }
                    else
                    {
                        memberName = string.Format("{0} {1}", rm.GetString("ActiveFiltersPanel_descendants"), treeFilter.UniqueName);
                    }
                    if (includeInParent)
                    {
                        memberName = string.Format(" {0} {1}", rm.GetString("ActiveFiltersPanel_include"), memberName);
                    }
                }
                else if (treeFilter.Descendants == null || treeFilter.Descendants == false)
                {
                    if (includeInParent)
                    {
                        if (treeFilter.Self == null || treeFilter.Self == false)
                        {
                            memberName = string.Format(" {0} {1} {2}", rm.GetString("ActiveFiltersPanel_exclude"), treeFilter.UniqueName, rm.GetString("ActiveFiltersPanel_andItsDescendants"));
                        }
                        else
                        {
                            memberName = string.Format(" {0} {1} {2}", rm.GetString("ActiveFiltersPanel_exclude"), rm.GetString("ActiveFiltersPanel_descendants"), treeFilter.UniqueName);
                        }
                    }
                }

                // A node counts as named only if its text is non-empty. A top-level node with no
                // flags therefore adds no unique name, but its children are still walked.
                if (memberName != "")
                {
                    uniqueNames.Add(treeFilter.UniqueName);
                }

                if (treeFilter.ChildNodes.Count > 0)
                {
                    // A null Self or Descendants flag counts as not set.
                    includeChildren = treeFilter.Descendants == true || treeFilter.Self == true ? true : includeInParent;
                    // Children inherit includeInParent unless this node selects itself or its
                    // descendants; in that case they switch to include/exclude wording.
                    childFilterName = ParseMembers(treeFilter.ChildNodes, ref uniqueNames, includeChildren);
                    if (childFilterName != "")
                    {
                        // Child text is wrapped in parentheses after a named parent, as in "X (Y,
                        // Z) ", and it stands alone when the parent produced no text.
                        if (memberName != "")
                            memberName += string.Format(" ({0}) ", childFilterName);
                        else
                            memberName += childFilterName;
                    }
                }

                // Sibling texts are separated by ", ", and empty texts add nothing, so no
                // separator is written next to an empty entry.
                if (filterName != "" && memberName != "")
                {
                    filterName += ", ";
                }
                filterName += memberName;
            }

            return (filterName);
        }

        /// <summary>
        /// Maps the group operation to its localized word. AndNot reads the "NotAnd" key, OrNot
        /// reads the "NotOr" key, and any other value throws NotImplementedException.
        /// </summary>
        private static string GetSmartGroupTextOperation(GroupOperation operation)
        {
            switch (operation)
            {
                case GroupOperation.And:
                    return rm.GetString("OperationType_And");
                case GroupOperation.Or:
                    return rm.GetString("OperationType_Or");
                case GroupOperation.AndNot:
                    return rm.GetString("OperationType_NotAnd");
                case GroupOperation.OrNot:
                    return rm.GetString("OperationType_NotOr");
                default:
                    throw new NotImplementedException();
            }
        }

        private static string ParseSmartGroup(FilterGroupDescription group, ref List<string> measureUniqueNames)
        {
            string result = "";
            // A lambda cannot capture a ref parameter, so the list is copied to a local variable.
            // Both refer to the same list, so the additions reach the caller.
            var measures = measureUniqueNames;
            group.Filters.ForEach(filter =>
            {
                // The operation word is written once, before the first filter. For example, an And
                // group with filters A and B gives "And A  B ", with the word localized.
                if (result.IsEmpty())
                {
                    result += GetSmartGroupTextOperation(group.Operation);
                }
                result += string.Format(" {0} ", filter.Parse());
            });

            // Only the value filters inside the group add measures.
            group.Filters.OfType<ValueDataFilter>().ToList().ForEach(filter =>
            {
                measures.Add(filter.MeasureUniqueName);
            });
            // A group with no filters returns an empty string.
            return result;
        }
    }

}
