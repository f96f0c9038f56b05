using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Sorts an axis by the values of the other axis's tuple: Measure, with the members of Tuple (by
    /// hierarchy) for the other hierarchies.
    /// </summary>
    public class SortByValueDescriptor : SortDescriptor
    {
        public SortByValueDescriptor()
        {
            Tuple = new Dictionary<string, ShortMemberInfo>();
        }

        public ShortMemberInfo Measure { get; set; }

        public Dictionary<string, ShortMemberInfo> Tuple { get; set; }
    }
}
