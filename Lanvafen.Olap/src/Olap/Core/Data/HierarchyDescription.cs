/*
 * Holds the names and texts of one hierarchy on a cell set's axis, set once by the constructor and
 * read-only after that.
 */
namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A hierarchy of a cell set's axis.
    /// </summary>
    public class HierarchyDescription
    {
        /// <summary>
        /// Arguments are stored as given, with no null or empty check.
        /// </summary>
        public HierarchyDescription(string uniqueName, string caption, string description, string defaultMember, string name)
        {
            UniqueName = uniqueName;
            Caption = caption;
            Description = description;
            DefaultMember = defaultMember;
            Name = name;
        }

        public string UniqueName { get; private set; }

        public string Caption { get; private set; }

        public string Description { get; private set; }

        public string DefaultMember { get; private set; }

        public string Name { get; private set; }
    }
}
