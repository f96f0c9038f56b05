/*
 * Names a member by hierarchy, unique name and caption; sort descriptors hold it for a measure and
 * for each member of a tuple.
 */
namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A member by its names only.
    /// </summary>
    public class ShortMemberInfo
    {
        public ShortMemberInfo()
        {
        }

        /// <summary>
        /// TupleItem copies these three names into its own properties.
        /// </summary>
        public ShortMemberInfo(string hierarchyUniqueName, string uniqueName, string caption)
        {
            HierarchyUniqueName = hierarchyUniqueName;
            UniqueName = uniqueName;
            Caption = caption;
        }

        public string HierarchyUniqueName { get; set; }

        public string UniqueName { get; set; }

        public string Caption { get; set; }
    }
}
