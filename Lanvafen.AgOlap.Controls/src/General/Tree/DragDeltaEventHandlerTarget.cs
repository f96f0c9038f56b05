namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Обработчик перемещения при перетаскивании.
    /// </summary>
    /// <param name="sender">Источник.</param>
    /// <param name="e">Аргументы.</param>
    public delegate void DragDeltaEventHandlerTarget(object sender, DragDeltaEventArgsTarget e);
}
