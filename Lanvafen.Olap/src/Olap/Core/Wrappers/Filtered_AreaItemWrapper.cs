namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// An area item over a hierarchy's members, which a composite filter can narrow.
    /// </summary>
    public abstract class Filtered_AreaItemWrapper : AreaItemWrapper
    {
        public Filtered_AreaItemWrapper()
        {
            CompositeFilter = new Composite_FilterWrapper();
        }

        public Composite_FilterWrapper CompositeFilter { get; set; }

        public abstract string GetHierarchyUniqueName();
    }
}
