namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// Enumerates the sources a property value can come from.
    /// </summary>
    public enum ValueSource
    {
        /// <summary>
        /// Value is the default value.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Value is set locally.
        /// </summary>
        Local = 1,
        /// <summary>
        /// Value comes from a binding.
        /// </summary>
        Binding = 2,
        /// <summary>
        /// Value is inherited.
        /// </summary>
        Inherited = 3
    }
}
