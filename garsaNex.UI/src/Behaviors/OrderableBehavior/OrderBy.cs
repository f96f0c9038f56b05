namespace garsaNex.Behaviors.OrderableBehavior
{
    /// <summary>
    /// How StackPanelOrderAdvisor keeps an order: by the children's places in the panel, or by
    /// their attached OrderIndex values.
    /// </summary>
    public enum OrderBy
    {
        ChildPosition,
        OrderIndex
    }
}
