/*
 * Immutable pair of the column and row header sizes, stored from the constructor and exposed
 * read-only.
 */
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotGridHeaderSizeDescription
    {
        private readonly CellSetTableDefinitionSize columnsSize;
        private readonly CellSetTableDefinitionSize rowsSize;

        public PivotGridHeaderSizeDescription(CellSetTableDefinitionSize columnsSize, CellSetTableDefinitionSize rowsSize)
        {
            this.columnsSize = columnsSize;
            this.rowsSize = rowsSize;
        }

        public CellSetTableDefinitionSize ColumnsSize
        {
            get { return columnsSize; }
        }

        public CellSetTableDefinitionSize RowsSize
        {
            get { return rowsSize; }
        }
    }
}
