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
    }
}
