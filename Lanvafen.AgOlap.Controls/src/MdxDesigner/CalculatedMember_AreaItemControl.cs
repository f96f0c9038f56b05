using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A calculated member of the layout in the data area.
    /// </summary>
    public class CalculatedMember_AreaItemControl : InfoItemControl
    {
        public CalculatedMember_AreaItemControl(CalculatedMember_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            CalculatedMember = wrapper;
        }

        public CalculatedMember_AreaItemWrapper CalculatedMember { get; private set; }
    }
}
