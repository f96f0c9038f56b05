using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A request to the OLAP service: ActionType names the service action that answers it.
    /// </summary>
    public class OlapActionBase
    {
        public OlapActionTypes ActionType { get; set; }

        public string Connection { get; set; }
    }
}
