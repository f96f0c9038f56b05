/*
 * Connects the pivot table's cell-editing events to the editor's update source. Validation rejects
 * empty or non-numeric text, accepted edits become update requests holding invariant-culture
 * decimal text, and cancelled edits withdraw their requests. The constructor subscribes at once,
 * so the editor's _pivotTable must already exist when it runs.
 */
using System;
using System.Globalization;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
    internal class EditingCellsController
    {
        private readonly PivotEditorCntrl _pivotEditor;

        public EditingCellsController(PivotEditorCntrl pivotEditor)
        {
            _pivotEditor = pivotEditor;
            _pivotEditor._pivotTable.TextChanged += pivotTable_TextChanged;
            _pivotEditor._pivotTable.ValidateTextChange += pivotTable_ValidateTextChange;
            _pivotEditor._pivotTable.ChangesCanceled += pivotTable_ChangesCanceled;
        }

        private void pivotTable_ChangesCanceled(object sender, ChangesCanceledEventArgs e)
        {
            // Withdraws one pending request per cancelled cell.
            e.CellData.ForEach(cell => _pivotEditor.UpdateSource.RemoveUpdateRequest(cell));
        }

        void pivotTable_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Throws when the editor's update source has not been set.
            if (_pivotEditor.UpdateSource == null)
            {
                throw new NullReferenceException("_updateSource");
            }

            foreach (var changedText in e.Changes)
            {
                // The text is parsed in the current culture and written back invariantly; under a
                // comma-decimal culture "1,5" becomes "1.5". Parse throws FormatException on the
                // same text that ValidateTextChange flags as not a number. The cell's previous
                // value is passed as the third argument.
                _pivotEditor.UpdateSource.AddUpdateRequest(UpdateClause.Create(new UpdateClauseTuple(changedText.CellData), decimal.Parse(changedText.NewText).ToString(CultureInfo.InvariantCulture), changedText.CellData.Value.Value));
            }
        }

       

        private void pivotTable_ValidateTextChange(object sender, ValidateTextChangeEventArgs e)
        {
            decimal val;

            foreach (var validationContext in e.Validations)
            {
                // Both checks run for every change; when both fail, the second one sets the
                // message that remains.
                if (string.IsNullOrWhiteSpace(validationContext.CellChange.NewText))
                {
                    validationContext.IsValid = false;
                    validationContext.ValidationError = ControlLocalization.CellEmptyValueValidationError;
                }

                if (!decimal.TryParse(validationContext.CellChange.NewText, out val))
                {
                    validationContext.IsValid = false;
                    validationContext.ValidationError = ControlLocalization.CellNotNumberValidationError;
                }
            }
        }

        /// <summary>
        /// Applies the same two tests as ValidateTextChange in a single expression, for callers
        /// outside the event flow.
        /// </summary>
        internal static bool IsCellValueValid(string cellValue)
        {
            decimal val;
            return (!string.IsNullOrWhiteSpace(cellValue) && decimal.TryParse(cellValue, out val));
        }
    }
}
