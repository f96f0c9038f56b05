using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A query or command to run on a connection; SessionId carries a write-back session.
    /// </summary>
    public class MdxQueryArgs : OlapActionBase
    {
        public MdxQueryArgs()
        {
            ActionType = OlapActionTypes.ExecuteQuery;
        }

        public string SessionId { get; set; }

        public QueryTypes Type { get; set; }

        public string Query { get; set; }
    }
}
