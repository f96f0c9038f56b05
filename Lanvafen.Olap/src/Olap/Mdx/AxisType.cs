namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// The two axes of a pivot query. COLUMNS and ROWS are the spellings that QueryHierarchiesInfo uses.
    /// </summary>
    public enum AxisType
    {
        Columns = 0,
        Rows = 1,
        COLUMNS = Columns,
        ROWS = Rows
    }
}
