using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Data
{
    public interface ICellData
    {
        CellValueData Value { get; }

        /// <summary>
        /// The members of the cell's positions, by hierarchy.
        /// </summary>
        IDictionary<string, string> GetTupleDictionary();
    }
}
