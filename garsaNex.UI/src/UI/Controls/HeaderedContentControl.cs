/*
 * Supplies a content control that also carries a header object, its string format and its data
 * template, each stored as a dependency property with a null default. HasHeader is a read-only
 * flag defaulting to false, and its writable key is internal, so only code in the same assembly
 * can change it.
 */
using System.Windows;
using garsaNex.UI;using garsaNex.XamlCore;using PropertyCore = garsaNex.XamlCore.PropertyCore;


namespace garsaNex.UI.Controls
{
    public class HeaderedContentControl : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Registering through a key gives outside code a property it can read but not set; the
        /// key's DependencyProperty, exposed next, is what GetValue uses.
        /// </summary>
        internal static readonly DependencyPropertyKey HasHeaderPropertyKey = DependencyPropertyManager.RegisterReadOnly("HasHeader", typeof(bool), typeof(HeaderedContentControl), new PropertyCore.ReadOnlyPropertyMetadata(false));
        public static readonly DependencyProperty HasHeaderProperty = HasHeaderPropertyKey.DependencyProperty;
        public static readonly DependencyProperty HeaderProperty = DependencyPropertyManager.Register("Header", typeof(object), typeof(HeaderedContentControl), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderStringFormatProperty = DependencyPropertyManager.Register("HeaderStringFormat", typeof(string), typeof(HeaderedContentControl), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyPropertyManager.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedContentControl), new PropertyMetadata(null));

        public HeaderedContentControl() { DefaultStyleKey = typeof(HeaderedContentControl); }
        /// <summary>
        /// No setter exists, so writes must go through HasHeaderPropertyKey.
        /// </summary>
        public bool HasHeader { get { return (bool)GetValue(HasHeaderProperty); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public string HeaderStringFormat { get { return (string)GetValue(HeaderStringFormatProperty); } set { SetValue(HeaderStringFormatProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
    }
}
