namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Обработчик завершения перетаскивания.
    /// </summary>
    /// <param name="sender">Источник.</param>
    /// <param name="e">Аргументы.</param>
    public delegate void DragCompletedEventHandlerTarget(object sender, DragCompletedEventArgsTarget e);
}
