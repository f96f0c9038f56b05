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
        GenerateStructure
    }
}
