/*
 * Holds custom property name-value pairs for one member, identified by its unique name and its
 * hierarchy's unique name. The dictionary starts empty and is exposed directly, so callers fill
 * and read it in place; both names are fixed after construction.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using System.Collections.Generic;

    public class DataMemberCustomProperties
    {
        private readonly Dictionary<string, string> _customProps;

        public DataMemberCustomProperties(string uniqueNameMemberData, string hierarchyUniqueName)
        {
            _customProps = new Dictionary<string, string>();
            HierarchyUniqueName = hierarchyUniqueName;
            UniqueNameMemberData = uniqueNameMemberData;
        }

        public string HierarchyUniqueName { get; private set; }

        public string UniqueNameMemberData { get; private set; }

        public Dictionary<string, string> CustomProps
        {
            get
            {
                return _customProps;
            }
        }
    }
}
