using System;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.Olap.Core.Types
{
    public static class AreaTypeExtensions
    {
        /// <summary>
        /// The query axis of a grid area. The cells area has none.
        /// </summary>
        public static AxisType GetAxisType(this AreaType areaType)
        {
            switch (areaType)
            {
                case AreaType.ColumnsArea:
                    return AxisType.Columns;
                case AreaType.RowsArea:
                    return AxisType.Rows;
                default:
                    throw new ArgumentOutOfRangeException("areaType");
            }
        }

        /// <summary>
        /// The other axis's area: what an area becomes when the query's axes are rotated. The cells
        /// area has none.
        /// </summary>
        public static AreaType Flip(this AreaType areaType)
        {
            switch (areaType)
            {
                case AreaType.ColumnsArea:
                    return AreaType.RowsArea;
                case AreaType.RowsArea:
                    return AreaType.ColumnsArea;
                default:
                    throw new ArgumentOutOfRangeException("areaType");
            }
        }
    }
}
