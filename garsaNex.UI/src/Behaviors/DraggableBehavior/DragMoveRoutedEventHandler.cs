namespace garsaNex.Behaviors.DraggableBehavior
{
    /// <summary>
    /// Handler of the DragMove and PreviewDragMove routed events.
    /// </summary>
    public delegate void DragMoveRoutedEventHandler(object sender, DragMoveRoutedEventArgs e);
}
