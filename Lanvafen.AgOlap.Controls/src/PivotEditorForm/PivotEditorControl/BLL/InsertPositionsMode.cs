namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL
{
    /// <summary>
    /// Задает способ формирования шаблона в-месте-вставки для позиций.
    /// </summary>
    public enum InsertPositionsMode
    {
        /// <summary>
        /// Полное копирование структуры шаблона.
        /// </summary>
        CopyStructure,
        /// <summary>
        /// Копирование всех элементов вышестоящего уровня в каждый блок.
        /// </summary>
        InAllHigher,
        /// <summary>
        /// Генерация новых блоков в зависимости от вложений элементов (все осью).
        /// </summary>
        GenerateStructure,
        /// <summary>
        /// New rows for the chosen members, limited to those that have rows for the subcube set of
        /// the next hierarchy of the position.
        /// </summary>
        NewRows
    }
}
