namespace garsaNex.UI.Panels.TablePanel.Structures
{
    public static class CellRangeUtils
    {
        /// <summary>
        /// True when both are null or both cover the same cells, whatever their types.
        /// </summary>
        public static bool AreEqual(ICellRange first, ICellRange second)
        {
            if (first == null || second == null)
                return first == second;

            return first.Column == second.Column && first.Row == second.Row
                && first.ColumnSpan == second.ColumnSpan && first.RowSpan == second.RowSpan;
        }
    }
}
