using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Metadata
{
    public class NamedSetInfo : InfoBase
    {
        public NamedSetInfo()
        {
            Properties = new List<PropertyInfo>();
        }

        public string Expression { get; set; }

        /// <summary>
        /// The hierarchies of the set's tuples; null until they are known.
        /// </summary>
        public List<string> Hierarchies { get; set; }

        public List<PropertyInfo> Properties { get; set; }
    }
}
