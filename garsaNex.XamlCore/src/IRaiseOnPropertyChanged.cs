namespace garsaNex.XamlCore
{
    /// <summary>
    /// Interface declaration of an object to raise its OnPropertyChanged event.
    /// </summary>
    internal interface IRaiseOnPropertyChanged
    {
        /// <summary>
        /// Raises the OnPropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        void OnPropertyChanged(string propertyName);
    }
}
