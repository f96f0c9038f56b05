// Stand-in for ADOMD.NET's Position: one tuple of an axis, a member of each of the axis's hierarchies.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Position
    {
        internal Position(MemberCollection members)
        {
            Members = members;
        }

        public MemberCollection Members { get; private set; }
    }
}
