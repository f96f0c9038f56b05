using System;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Event data that carries one object, the one the event is about.
    /// </summary>
    public class CustomEventArgs<T> : EventArgs
    {
        public CustomEventArgs(T args)
        {
            Args = args;
        }

        public T Args { get; private set; }
    }
}
