using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A cell of a cell set: its ordinal and its value.
    /// </summary>
    public class CellData : ICellData
    {
        public CellData(CellSetData owner, int cellOrdinal, CellValueData value)
        {
            Owner = owner;
            CellOrdinal = cellOrdinal;
            Value = value;
        }

        public CellSetData Owner { get; private set; }

        public int CellOrdinal { get; private set; }

        public CellValueData Value { get; private set; }

        /// <summary>
        /// The cell's FORMAT_STRING property; null when the query did not ask for it.
        /// </summary>
        public string FormatString
        {
            get { return Value.GetPropertyValue("FORMAT_STRING") as string; }
        }

        /// <summary>
        /// The cell's position on the first axis (its column).
        /// </summary>
        public int Axis0_Coord
        {
            get { return Owner.GetAxis0_Coord(CellOrdinal); }
        }

        /// <summary>
        /// The cell's position on the second axis (its row).
        /// </summary>
        public int Axis1_Coord
        {
            get { return Owner.GetAxis1_Coord(CellOrdinal); }
        }

        /// <summary>
        /// The cell's BACK_COLOR property (red in the low byte); Int32.MinValue when it has none.
        /// </summary>
        public int BackColor
        {
            get { return GetColor("BACK_COLOR"); }
        }

        /// <summary>
        /// The cell's FORE_COLOR property; Int32.MinValue when it has none.
        /// </summary>
        public int ForeColor
        {
            get { return GetColor("FORE_COLOR"); }
        }

        /// <summary>
        /// True when a comment is kept for the cell's tuple.
        /// </summary>
        public bool HasComment { get; set; }

        /// <summary>
        /// The members of the cell's positions on the axes, by hierarchy: the cell's tuple. Empty for
        /// a cell that lies outside the cell set.
        /// </summary>
        public IDictionary<string, string> GetTupleDictionary()
        {
            var tuple = new Dictionary<string, string>();
            if (CellOrdinal < 0)
                return tuple;
            var coordinates = Owner.GetCoordinates(CellOrdinal);
            for (int i = 0; i < coordinates.Count; i++)
            {
                var axis = Owner.Axes[i];
                foreach (var positionMember in axis.Positions[coordinates[i]].Members)
                {
                    var member = axis.Members[positionMember.Id];
                    tuple[member.HierarchyUniqueName] = member.UniqueName;
                }
            }
            return tuple;
        }

        /// <summary>
        /// The cell's tuple in MDX, as TupleExtensions.GetTupleString writes it.
        /// </summary>
        public string GetTupleString()
        {
            return GetTupleDictionary().GetTupleString();
        }

        private int GetColor(string propertyName)
        {
            var value = Value.GetPropertyValue(propertyName);
            return value != null ? unchecked((int)Convert.ToInt64(value, CultureInfo.InvariantCulture)) : int.MinValue;
        }
    }
}
