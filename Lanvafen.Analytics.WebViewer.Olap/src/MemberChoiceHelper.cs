/*
 * Flattens one axis of an ADOMD cell set into member records for a member picker, each with
 * caption, depth, child count, hierarchy name, properties and its ancestor chain. GetDataMembers
 * hands off to GetMembers, which walks every position and builds ancestor chains through
 * GetParents and GetParentsRecursive, reusing a chain already built for the same parent.
 */
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.Utility;
using System;
using System.Collections.Generic;

namespace Lanvafen.Analytics.WebViewer.Olap
{
    public class MemberChoiceHelper
    {
        /// <summary>
        /// Reads members from a cell set for the member picker, from the axis given by indexAxis
        /// at levelInAxis within each tuple.
        /// </summary>
        public static List<MemberDataExtended> GetDataMembers(CellSet cellSetData, int indexAxis, int levelInAxis = 0)
        {
            var time = DateTime.Now;
            var dataMembers = GetMembers(cellSetData, indexAxis, levelInAxis);
            return dataMembers;
        }

        private static List<MemberDataExtended> GetMembers(CellSet cellSetData, int indexAxis, int levelInAxis = 0)
        {
            // levelInAxis picks the member within each tuple; on an axis crossing two hierarchies,
            // levelInAxis 1 reads the second hierarchy's member.
            var axis = cellSetData.Axes[indexAxis];
            var members = new List<MemberDataExtended>();
            // Keyed by parent unique name, so siblings share one ancestor list instance; changing
            // one member's Parents list changes it for all its siblings.
            var parentsCollection = new Dictionary<string, List<MemberDataExtended>>();
            for (var i = 0; i < axis.Positions.Count; i++)
            {
                var member = axis.Positions[i].Members[levelInAxis];
                // When the property lookup gives null, the hierarchy name becomes an empty string.
                var hierarchyUniqueName = member.MemberProperties["HIERARCHY_UNIQUE_NAME"] != null
                    ? member.MemberProperties["HIERARCHY_UNIQUE_NAME"].Value.ToString() : string.Empty;
                var memberExtended = new MemberDataExtended
                {
                    Caption = member.Caption,
                    LevelDepth = member.LevelDepth,
                    ChildCount = member.ChildCount,
                    HierarchyUniqueName = hierarchyUniqueName,
                    UniqueName = member.UniqueName,
                    MemberProperties = new WrapperAnalysisMember(member).MemberProperties
                };
                var parentName = member.Parent != null ? member.Parent.UniqueName : null;
                memberExtended.ParentUniqueName = parentName;
                // Members with no parent, or an empty parent name, keep Parents unset.
                if (!string.IsNullOrEmpty(parentName))
                {
                    if (!parentsCollection.ContainsKey(parentName))
                    {
                        var parents = GetParents(member);
                        memberExtended.Parents = parents;
                        parentsCollection.Add(parentName, parents);
                    }
                    else
                    {
                        memberExtended.Parents = parentsCollection[parentName];
                    };
                }
                members.Add(memberExtended);
            }
            return members;
        }

        private static List<MemberDataExtended> GetParents(Member member)
        {
            // Starts at the parent, so a member never appears in its own chain; a member without a
            // parent gets null.
            return member.Parent != null ? GetParentsRecursive(member.Parent) : null;
        }

        /// <summary>
        /// Recurses to the root before adding, so the list runs root first down to the given
        /// member: called with a State whose parent is Country, it returns Country, then State.
        /// </summary>
        private static List<MemberDataExtended> GetParentsRecursive(Member member)
        {
            var array = new List<MemberDataExtended>();
            if (member.Parent != null)
            {
                var parents = GetParentsRecursive(member.Parent);
                if (parents != null)
                {
                    array.AddRange(parents);
                }
            }
            // Ancestor records carry no hierarchy name or member properties.
            array.Add(new MemberDataExtended
            {
                UniqueName = member.UniqueName,
                ChildCount = member.ChildCount,
                Caption = member.Caption,
                LevelDepth = member.LevelDepth,
                ParentUniqueName = member.Parent != null ? member.Parent.UniqueName : null
            });
            return array;
        }
    }
}
