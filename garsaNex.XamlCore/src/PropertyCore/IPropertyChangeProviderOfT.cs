namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// Interface defines methods and property implemented by the <see cref="IPropertyChangeProvider"/>
    /// interface with specific type parameters.
    /// </summary>
    public interface IPropertyChangeProvider<in TOwner, in TPropertyValue>
    {
        /// <summary>
        /// Event handler method to handle the raised events of the <see cref="IPropertyChangeProvider"/> associated
        /// property. This method must be called when a property has changed.
        /// </summary>
        /// <param name="sender">Reference to the source object that raises the event.</param>
        /// <param name="oldValue">Reference of the old property value.</param>
        /// <param name="newValue">Reference to the new property value.</param>
        void OnPropertyChanged(TOwner sender, TPropertyValue oldValue, TPropertyValue newValue);
    }
}
