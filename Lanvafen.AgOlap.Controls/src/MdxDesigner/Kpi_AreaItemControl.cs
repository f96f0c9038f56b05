using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A part (value, goal, status or trend) of a KPI in the data area.
    /// </summary>
    public class Kpi_AreaItemControl : InfoItemControl
    {
        public Kpi_AreaItemControl(Kpi_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            Kpi = wrapper;
        }

        public Kpi_AreaItemWrapper Kpi { get; private set; }
    }
}
