/*
 * Converts a MemberData into a MemberInfo by copying its scalar fields, reading PARENT_UNIQUE_NAME
 * as a string, and merging Properties and MemberProperties into one dictionary. Properties are
 * added first, so on a name clash their value is kept and the later duplicate is skipped rather
 * than throwing.
 */
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext
{
    public static class MemberDataExtensions
    {
        public static MemberInfo ToMemberInfo(this MemberData member)
        {
            var res = new MemberInfo
                          {
                              Caption = member.Caption,
                              ChildCount = member.ChildCount,
                              Description = member.Description,
                              DrilledDown = member.DrilledDown,
                              LevelDepth = member.LevelDepth,
                              LevelName = member.LevelName,
                              Name = member.Name,
                              ParentSameAsPrevious = member.ParentSameAsPrevious,
                              HierarchyUniqueName = member.HierarchyUniqueName,
                              Custom_Rollup = member.Custom_Rollup,
                              Unary_Operator = member.Unary_Operator,
                              UniqueName = member.UniqueName,
                          };
            // The parent unique name is null when the property is missing or has a null value.
            res.ParentUniqueName = GetMemberPropertyValue(member, "PARENT_UNIQUE_NAME");
            
            foreach (var property in member.Properties.Values)
            {
                var propName = property.Name;
                if (!res.PropertiesDictionary.ContainsKey(propName))
                {
                    res.PropertiesDictionary.Add(propName, property.Value);
                }
            }

            foreach (var property in member.MemberProperties.Values)
            {
                var propName = property.Name;
                // A name wrapped in dashes, such as "-KEY0-", is stored as "KEY0"; Trim removes
                // every leading and trailing dash.
                if (propName.StartsWith("-") && propName.EndsWith("-"))
                    propName = propName.Trim('-');
                if (!res.PropertiesDictionary.ContainsKey(propName))
                {
                    res.PropertiesDictionary.Add(propName, property.Value);
                }
            }
            // A KEY0 entry with a null value forces DrilledDown to false, overriding the value
            // copied from the member.
            if (res.PropertiesDictionary.ContainsKey("KEY0") && res.PropertiesDictionary["KEY0"] == null)
                res.DrilledDown = false;

            return res;
        }

        /// <summary>
        /// Returns null for a null member, a missing property or a null value; otherwise returns
        /// the value's ToString.
        /// </summary>
        private static string GetMemberPropertyValue(MemberData member, string propName)
        {
            if (member != null)
            {
                var prop = member.GetMemberProperty(propName);
                if (prop != null && prop.Value != null)
                {
                    return prop.Value.ToString();
                }
            }
            return null;
        }
    }
}
