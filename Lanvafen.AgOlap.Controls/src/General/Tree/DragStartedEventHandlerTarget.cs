namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Обработчик начала перетаскивания.
    /// </summary>
    /// <param name="sender">Источник.</param>
    /// <param name="e">Аргументы.</param>
    public delegate void DragStartedEventHandlerTarget(object sender, DragStartedEventArgsTarget e);
}
