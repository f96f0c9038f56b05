namespace garsaNex.UI.Panels.TablePanel
{
    /// <summary>
    /// A block of table cells: the left column, the top row and how many columns and rows it spans.
    /// </summary>
    public interface ICellRange
    {
        int Column { get; }

        int Row { get; }

        int ColumnSpan { get; }

        int RowSpan { get; }
    }
}
