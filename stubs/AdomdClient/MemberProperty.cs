// Stand-in for ADOMD.NET's MemberProperty: a dimension property of a member on an axis.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class MemberProperty
    {
        internal MemberProperty(string name, string uniqueName, object value)
        {
            Name = name;
            UniqueName = uniqueName;
            Value = value;
        }

        /// <summary>As the query names it, e.g. KEY0 or Color.</summary>
        public string Name { get; private set; }

        /// <summary>The name below its level, e.g. [Product].[Products].[Product].[Color].</summary>
        public string UniqueName { get; private set; }

        public object Value { get; private set; }
    }
}
