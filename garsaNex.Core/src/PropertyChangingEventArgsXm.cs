namespace garsaNex.Core
{
    /// <summary>
    /// Event data for a property about to change from one value to another.
    /// </summary>
    public class PropertyChangingEventArgsXm<T> : System.EventArgs
    {
        public PropertyChangingEventArgsXm(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
