/*
 * A user control with a clickable caption, an icon and a second transparent icon; a Click on the
 * caption is passed on as HyperlinkClicked with empty event arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lanvafen.AgOlap.Controls.General
{
    public partial class HeaderControlLink : UserControl, IDisposable
    {
        /// <summary>Occurs when someone clicked on this hyperlink.</summary>
        public event EventHandler HyperlinkClicked;

        /// <summary>Raises the <see cref="HyperlinkClicked"/> event.</summary>
        protected virtual void OnHyperlinkClicked()
        {
            // Copied to a local so a handler removed between the check and the call cannot leave a
            // null to invoke.
            EventHandler handler = HyperlinkClicked;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public string Caption
        {
            // Throws if the caption's content is null.
            get { return m_Caption.Content.ToString(); }
            set { m_Caption.Content = value; }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get { return m_Icon.Source; }

            set
            {
                m_Icon.Source = value;
            }
        }

        public System.Windows.Media.ImageSource TransparentIcon
        {
            get { return m_TransparentIcon.Source; }

            set
            {
                m_TransparentIcon.Source = value;
            }
        }
        public HeaderControlLink()
        {
            InitializeComponent();
            // Wired after InitializeComponent, because the caption element exists only from then
            // on.
            this.m_Caption.Click += new System.Windows.RoutedEventHandler(m_Caption_Click);
        }
        void m_Caption_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnHyperlinkClicked();
        }
        public HeaderControlLink(BitmapImage icon, string caption) : 
            this()
        {
            this.Icon = icon;
            this.Caption = caption;
        }

        public void Dispose()
        {
        }
    }
}
