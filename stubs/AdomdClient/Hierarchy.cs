// Stand-in for ADOMD.NET's Hierarchy, as the hierarchies of an axis's set show it.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Hierarchy
    {
        private readonly SampleHierarchy _hierarchy;

        internal Hierarchy(SampleHierarchy hierarchy)
        {
            _hierarchy = hierarchy;
        }

        public string Name
        {
            get { return _hierarchy.Name; }
        }

        public string UniqueName
        {
            get { return _hierarchy.UniqueName; }
        }

        public string Caption
        {
            get { return _hierarchy.Name; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        /// <summary>The unique name of the default member: the All member, or the first measure.</summary>
        public string DefaultMember
        {
            get { return _hierarchy.DefaultMember.UniqueName; }
        }
    }
}
