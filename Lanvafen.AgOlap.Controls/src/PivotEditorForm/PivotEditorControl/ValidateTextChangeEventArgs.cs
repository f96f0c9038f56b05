using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// Event data that carries one validation for each typed cell change; handlers mark the invalid ones.
    /// </summary>
    public class ValidateTextChangeEventArgs : EventArgs
    {
        public ValidateTextChangeEventArgs(List<CellValidation> validations)
        {
            Validations = validations;
        }

        public List<CellValidation> Validations { get; private set; }
    }
}
