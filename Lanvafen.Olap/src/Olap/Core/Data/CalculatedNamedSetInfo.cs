using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Data
{
    public class CalculatedNamedSetInfo : CalculationInfoBase
    {
        /// <summary>
        /// The hierarchies of the set's tuples; null until they are known.
        /// </summary>
        public List<string> Hierarchies { get; set; }
    }
}
