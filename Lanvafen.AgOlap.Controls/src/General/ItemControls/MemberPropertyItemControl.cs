using System.Windows.Controls;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.ItemControls
{
    /// <summary>
    /// A combo box entry for a member property, shown by its caption.
    /// </summary>
    public class MemberPropertyItemControl : ComboBoxItem
    {
        public MemberPropertyItemControl(MemberPropertyInfo info)
        {
            Info = info;
            Content = info.Caption;
        }

        public MemberPropertyInfo Info { get; private set; }
    }
}
