using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A calculated named set of the layout in a designer area.
    /// </summary>
    public class CalculateNamedSet_AreaItemControl : InfoItemControl
    {
        public CalculateNamedSet_AreaItemControl(CalculatedNamedSet_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            CalculatedNamedSet = wrapper;
        }

        public CalculatedNamedSet_AreaItemWrapper CalculatedNamedSet { get; private set; }
    }
}
