using System;
using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Editors
{
    /// <summary>
    /// Вытягивает из редактора информацию и закрывает его.
    /// </summary>
    public interface ICustomCellEditor
    {
        /// <summary>
        /// Отмена редактирования (закрытие окна редактора)
        /// </summary>
        event EventHandler PivotGridEditorCancelEdit;

        /// <summary>
        /// Конец редактирования (закрытия окна редактора)
        /// </summary>
        event EventHandler PivotGridEditorEndEdit;

        
        /// <summary>
        /// Значение редактируемой ячейки (значение свойства Input в модели).
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Read-only: the implementer creates and owns the control that is shown for editing.
        /// </summary>
        Control Editor { get; }
    }
}
