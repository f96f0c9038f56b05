namespace garsaNex.Behaviors.SelectableBehavior
{
    /// <summary>
    /// Holds the one selected object of a group.
    /// </summary>
    public interface ISelectionScope<T>
    {
        T SelectedObject { get; set; }
    }
}
