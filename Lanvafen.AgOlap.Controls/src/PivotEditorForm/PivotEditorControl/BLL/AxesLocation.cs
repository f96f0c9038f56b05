namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL
{
    /// <summary>
    /// Расположение осей MDX-запроса, в которых осуществляется редактирование.
    /// </summary>
    public enum AxesLocation
    {
        /// <summary>
        /// Элементы помещаются на оси COLUMNS.
        /// </summary>
        Columns,
        /// <summary>
        /// Элементы помещаются на оси ROWS.
        /// </summary>
        Rows
    }
}
