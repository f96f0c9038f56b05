namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Enumerates condition modifier mode.
    /// </summary>
    public enum ConditionModifier
    {
        /// <summary>
        /// logical and.
        /// </summary>
        And = 0,
        /// <summary>
        /// logical or.
        /// </summary>
        Or = 1
    }
}
