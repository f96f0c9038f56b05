/*
 * An area item over a whole hierarchy, tied to the cube by UniqueName, which also answers
 * GetHierarchyUniqueName for its filters.
 */
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Wrappers
{
    public class Hierarchy_AreaItemWrapper : Filtered_AreaItemWrapper
    {
        public Hierarchy_AreaItemWrapper()
        {
        }

        public Hierarchy_AreaItemWrapper(HierarchyInfo hierarchyInfo)
        {
            UniqueName = hierarchyInfo.UniqueName;
            Caption = hierarchyInfo.Caption;
        }

        public string UniqueName { get; set; }

        public override string GetHierarchyUniqueName()
        {
            return UniqueName;
        }

        /// <summary>
        /// Looked up by unique name; a null result leaves Caption as it was.
        /// </summary>
        protected override InfoBase FindInfo(CubeDefInfo cube)
        {
            return cube.GetHierarchy(UniqueName);
        }
    }
}
