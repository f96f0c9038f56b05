/*
 * Holds the custom properties chosen for one hierarchy: its unique name, the per-member property
 * settings and a list of custom property names.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class HierarchyCustomProperties
    {
        public HierarchyCustomProperties(string hierarchyUniqueName, List<DataMemberCustomProperties> memberProps, IEnumerable<string> customProperties)
        {
            this.HierarchyUniqueName = hierarchyUniqueName;
            this.MemberProps = memberProps;
            // ToList copies the sequence, so later changes to the caller's enumerable are not seen
            // here; a null sequence throws ArgumentNullException.
            this.CustomProperties = customProperties.ToList();
        }
        public string HierarchyUniqueName { get; private set; }
        public List<DataMemberCustomProperties> MemberProps { get; private set; }
        public List<string> CustomProperties { get; private set; }
    }
}
