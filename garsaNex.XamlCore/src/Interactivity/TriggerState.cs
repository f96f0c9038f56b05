namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Enumerates the trigger state which is used to determine when an opacity trigger or size splitter trigger can fire.
    /// </summary>
    public enum TriggerState
    {
        /// <summary>
        /// Trigger state undefined. Default trigger state.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Trigger is opened.
        /// </summary>
        Opened = 1,
        /// <summary>
        /// Trigger is closed.
        /// </summary>
        Closed = 2,
    }
}
