using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Helpers
{
    /// <summary>
    /// Builds the requests that are sent to the OLAP service.
    /// </summary>
    public static class CommandHelper
    {
        public static MdxQueryArgs CreateMdxQueryArgs(string connection, string query)
        {
            return new MdxQueryArgs
            {
                Connection = connection,
                Query = query,
                Type = QueryTypes.Select
            };
        }
    }
}
