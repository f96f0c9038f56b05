namespace Lanvafen.Olap.Core.Wrappers
{
    public class Level_AreaItemWrapper : Filtered_AreaItemWrapper
    {
        public string UniqueName { get; set; }

        public string HierarchyUniqueName { get; set; }

        public override string GetHierarchyUniqueName()
        {
            return HierarchyUniqueName;
        }
    }
}
