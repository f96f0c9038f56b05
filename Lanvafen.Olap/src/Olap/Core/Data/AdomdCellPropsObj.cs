using System.Collections.Generic;
using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The cell properties of an ADOMD.NET cell, as a key of the collections built from them.
    /// </summary>
    public class AdomdCellPropsObj : AdomdPropsObjBase
    {
        public AdomdCellPropsObj(CellPropertyCollection cellProperties)
            : base(cellProperties.Cast<CellProperty>().Select(p => new KeyValuePair<string, object>(p.Name, p.Value)))
        {
        }
    }
}
