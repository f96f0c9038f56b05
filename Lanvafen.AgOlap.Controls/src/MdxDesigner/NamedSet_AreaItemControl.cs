using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A named set of the cube in a designer area.
    /// </summary>
    public class NamedSet_AreaItemControl : InfoItemControl
    {
        public NamedSet_AreaItemControl(NamedSet_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            NamedSet = wrapper;
        }

        public NamedSet_AreaItemWrapper NamedSet { get; private set; }
    }
}
