namespace garsaNex.UI.Panels.TablePanel
{
    /// <summary>
    /// A block of table cells: the left column, the top row and how many columns and rows it spans.
    /// </summary>
    public interface ICellRange
    {
        int Column { get; set; }

        int Row { get; set; }

        int ColumnSpan { get; set; }

        int RowSpan { get; set; }
    }
}
