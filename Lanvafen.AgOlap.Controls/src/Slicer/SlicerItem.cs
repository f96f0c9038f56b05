using System.ComponentModel;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.Slicer
{
    /// <summary>
    /// One member button of a slicer: the member, the tooltip that describes it, and whether it is
    /// selected; the slicer hears a change of the selection through PropertyChanged.
    /// </summary>
    public class SlicerItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        public SlicerItem(MemberData memberData, string tooltip)
        {
            MemberData = memberData;
            Tooltip = tooltip;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MemberData MemberData { get; private set; }

        public string Tooltip { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
    }
}
