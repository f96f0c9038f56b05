using System.Windows.Controls;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.ItemControls
{
    /// <summary>
    /// A combo box entry for a level property, shown by its caption.
    /// </summary>
    public class LevelPropertyItemControl : ComboBoxItem
    {
        public LevelPropertyItemControl(LevelPropertyInfo info)
        {
            Info = info;
            Content = info.Caption;
        }

        public LevelPropertyInfo Info { get; private set; }
    }
}
