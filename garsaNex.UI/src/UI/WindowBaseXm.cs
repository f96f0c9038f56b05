using System;
using System.ComponentModel;
using System.Windows;
using garsaNex.UI.Controls;

namespace garsaNex.UI
{
    /// <summary>
    /// What the garsaNex windows share: a title shown as the header, an owner, the dialog result, a modal
    /// show, and the Closing (which can keep the window open) and Closed events.
    /// </summary>
    public abstract class WindowBaseXm : HeaderedContentControl
    {
        public event CancelEventHandler Closing;

        public event EventHandler Closed;

        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }

        /// <summary>
        /// The element the window belongs to; a window shown CenterOwner is centred over it.
        /// </summary>
        public DependencyObject Owner { get; set; }

        public abstract bool? DialogResult { get; set; }

        public abstract void ShowDialog();

        /// <summary>
        /// Raises Closing; false when a handler cancelled the close.
        /// </summary>
        protected bool OnClosing()
        {
            var e = new CancelEventArgs();
            var handler = Closing;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        protected void OnClosed()
        {
            var handler = Closed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
