using System;
using System.Windows;
using System.Windows.Controls;
using garsaNex.XamlCore;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Base of the OLAP controls: a user control that logs through LogManager and can be disposed.
    /// </summary>
    public class AgControlBase : UserControl, IDisposable
    {
        private ILogService _logManager;

        /// <summary>
        /// Created on first read and bound to this control's Dispatcher, unless a log service was
        /// set earlier.
        /// </summary>
        public virtual ILogService LogManager
        {
            get { return _logManager ?? (_logManager = new DefaultLogManager(Dispatcher)); }
            set { _logManager = value; }
        }

        /// <summary>
        /// The element's box in the coordinates of the host (the application's main window), so
        /// boxes of elements in different containers can be compared.
        /// </summary>
        protected Rect GetSLBounds(UIElement element)
        {
            return UIHelper.GetHostRelativeBox(element);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases what a derived control holds. The base control holds nothing to release.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
        }
    }
}
