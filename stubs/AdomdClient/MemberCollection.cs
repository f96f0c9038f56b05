// Stand-in for ADOMD.NET's MemberCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class MemberCollection : ReadOnlyCollection<Member>
    {
        internal MemberCollection(IList<Member> members)
            : base(members)
        {
        }
    }
}
