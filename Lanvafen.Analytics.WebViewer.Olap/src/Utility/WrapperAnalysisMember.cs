/*
 * Thin wrapper over an ADOMD client Member that exposes its caption, unique name, hierarchy
 * position and member properties in the shapes the viewer uses. Caption and unique name are cached
 * on first read, other values are read from the member each time, and the derived flags and
 * filtered property list are computed by looking up the member's property collection by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using MemberProperty = Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.MemberProperty;

namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class WrapperAnalysisMember
    {
        private readonly Microsoft.AnalysisServices.AdomdClient.Member _member;
        private string _caption;
        private string _uniqueName;

        public WrapperAnalysisMember(Microsoft.AnalysisServices.AdomdClient.Member member)
        {
            this._member = member;
        }

        public bool IsCalculated
        {
            get
            {
                foreach (Microsoft.AnalysisServices.AdomdClient.MemberProperty memberProperty in this._member.MemberProperties)
                {
                    // Scans for MEMBER_TYPE and returns true only when its value converts to 4; a
                    // member whose properties lack MEMBER_TYPE counts as not calculated.
                    if (memberProperty.Name == "MEMBER_TYPE")
                        return Convert.ToInt16(memberProperty.Value) == 4;
                }
                return false;
            }
        }

        public string UniqueName
        {
            // Lazy cache: a null from the member is not cached and is fetched again on the next
            // read.
            get { return this._uniqueName ?? (this._uniqueName = this._member.UniqueName); }
        }

        public long ChildCount
        {
            get { return this._member.ChildCount; }
        }

        public Microsoft.AnalysisServices.AdomdClient.Member Parent
        {
            get { return this._member.Parent; }
        }

        public string Caption
        {
            get { return this._caption ?? (this._caption = this._member.Caption); }
        }

        public string ParentUniqueNameMemberProperty
        {
            get
            {
                string result = null;
                // Any failure reading PARENT_UNIQUE_NAME, including an absent property or a
                // non-string value, falls back to the Parent's unique name; with no parent either,
                // null is returned.
                try
                {
                    result = (string)this._member.MemberProperties["PARENT_UNIQUE_NAME"].Value;
                }
                catch
                {
                    if (this._member.Parent != null)
                    {
                        result = this._member.Parent.UniqueName;
                    }
                }
                return result;
            }
        }

        public object Key0
        {
            get
            {
                var key0 = this._member.MemberProperties["KEY0"].Value;
                return key0;
            }
        }

        public List<MemberProperty> MemberProperties
        {
            get
            {
                // Names dropped from the list; KEY0, PARENT_UNIQUE_NAME and MEMBER_TYPE are
                // exposed by Key0, ParentUniqueNameMemberProperty and IsCalculated instead.
                var excludedProps = new List<string>
                {
                    "KEY0",
                    "PARENT_UNIQUE_NAME",
                    "HIERARCHY_UNIQUE_NAME",
                    "CUSTOM_ROLLUP",
                    "UNARY_OPERATOR",
                    "MEMBER_TYPE"
                };
                // Builds a new list on each call, turning null values into empty strings.
                var memberProperties = this._member.MemberProperties.Cast<Microsoft.AnalysisServices.AdomdClient.MemberProperty>()
                    .Where(memberProperty => !excludedProps.Contains(memberProperty.Name))
                    .Select(memberProperty => new MemberProperty
                    {
                        Name = memberProperty.Name,
                        UniqueName = memberProperty.UniqueName,
                        Value = memberProperty.Value == null ? string.Empty : memberProperty.Value.ToString()
                    }).ToList();
                // Returns null rather than an empty list, for example for a member carrying only
                // KEY0 and MEMBER_TYPE, so callers must check for null.
                if (memberProperties.Any())
                {
                    return memberProperties;
                }
                return null;
            }
        }

        public int LevelDepth { get { return this._member.LevelDepth; } }

        public bool DrilledDown { get { return this._member.DrilledDown; } }
    }
}
