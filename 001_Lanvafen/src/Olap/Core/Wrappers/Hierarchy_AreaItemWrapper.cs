namespace Lanvafen.Olap.Core.Wrappers
{
    public class Hierarchy_AreaItemWrapper : Filtered_AreaItemWrapper
    {
        public string UniqueName { get; set; }

        public override string GetHierarchyUniqueName()
        {
            return UniqueName;
        }
    }
}
