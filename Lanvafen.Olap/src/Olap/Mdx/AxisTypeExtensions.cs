namespace Lanvafen.Olap.Mdx
{
    public static class AxisTypeExtensions
    {
        /// <summary>
        /// The other axis: what an axis becomes when the query's axes are rotated.
        /// </summary>
        public static AxisType Flip(this AxisType axisType)
        {
            return axisType == AxisType.Columns ? AxisType.Rows : AxisType.Columns;
        }
    }
}
