/*
 * Removes a header's positions together with their cell data. It selects the cells whose
 * coordinate on the header's axis lies within the inclusive first-to-last position range and
 * withdraws any pending update requests for those cells. It then queues delete clauses for them
 * and asks the skeleton manager to remove the positions, passing the same clauses along. The
 * constructor keeps only the editor, and the header data comes from Execute's argument.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class RemovePositionCommand : MenuItemBaseCommand
    {
        readonly PivotEditorCntrl _pivotEditor;
        #region .ctor

        public RemovePositionCommand(PivotEditorCntrl pivotEditor,MemberEventData headerData)
        {
            _pivotEditor = pivotEditor;
        }

        #endregion

        public override string Caption
        {
            get { return ControlLocalization.ContextMenuHeaderRemovePosition; }
        }

        public override void Execute(object parameter)
        {
            var headerData = (MemberEventData)parameter;
            IEnumerable<CellData> void_cells;
            // Columns are matched on Axis0_Coord and rows on Axis1_Coord, and any other location
            // throws ArgumentException. For example, a column header spanning first 3 to last 5
            // selects every cell with Axis0_Coord 3, 4 or 5, whatever its row.
            if (headerData.Location == AxesLocation.Columns)
            {
                void_cells =
                    headerData.Cells.Where(
                        p => p.Axis0_Coord <= headerData.IndexInAxisLastPosition && p.Axis0_Coord >= headerData.IndexInAxisFirstPosition).ToList();
            }
            else if (headerData.Location == AxesLocation.Rows)
            {
                void_cells =
                    headerData.Cells.Where(
                        p => p.Axis1_Coord <= headerData.IndexInAxisLastPosition && p.Axis1_Coord >= headerData.IndexInAxisFirstPosition).ToList();
            }
            else throw new System.ArgumentException();
            var void_cells_list = void_cells.ToList();
            // Materialised so that the clauses are created once, and the same list is both queued
            // on the update source and handed to RemovePositionsWithData.
            var void_clauses = UpdateClause.CreateDeleteClauses(void_cells_list).ToList();

            // Each selected cell's pending update request is removed before the delete clauses are
            // added.
            foreach (var cell in void_cells_list)
            {
                _pivotEditor.UpdateSource.RemoveUpdateRequest(cell);
            }

            _pivotEditor.UpdateSource.AddUpdateClausesBetweenCommit(void_clauses);

            _pivotEditor.UpdateSkeletonManager.RemovePositionsWithData(headerData.Axis, headerData.Positions, void_clauses);
        }
    }
}
