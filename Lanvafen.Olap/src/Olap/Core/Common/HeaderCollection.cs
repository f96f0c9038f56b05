using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Olap.Core.Common
{
    public class HeaderCollection : List<Header>
    {
        public bool Contains(string name)
        {
            return this.Any(h => h.Name == name);
        }

        /// <summary>
        /// The header of that name, or null.
        /// </summary>
        public Header this[string name]
        {
            get { return this.FirstOrDefault(h => h.Name == name); }
        }
    }
}
