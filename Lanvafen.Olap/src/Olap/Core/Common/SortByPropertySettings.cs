using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The sort of one hierarchy's members by a property, as the sort settings edit it: the property
    /// (PropertyDescr.Caption is what SortByPropertyDescriptor.Property holds) and the direction
    /// (SortTypeDescr.Type).
    /// </summary>
    public class SortByPropertySettings
    {
        public SortByPropertySettings(string hierarchyUniqueName, SortByPropertyDescriptor descriptor)
        {
            HierarchyUniqueName = hierarchyUniqueName;
            PropertyDescr = new LevelPropertyInfo(descriptor.Property, descriptor.Property);
            SortTypeDescr = descriptor;
        }

        public string HierarchyUniqueName { get; set; }

        public LevelPropertyInfo PropertyDescr { get; set; }

        public SortDescriptor SortTypeDescr { get; set; }
    }
}
