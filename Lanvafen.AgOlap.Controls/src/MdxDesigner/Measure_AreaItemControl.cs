/*
 * Shows a measure area item as an InfoItemControl with the icon given. It keeps the wrapper typed
 * as Measure_AreaItemWrapper.
 */
using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A measure in the data area.
    /// </summary>
    public class Measure_AreaItemControl : InfoItemControl
    {
        /// <summary>
        /// The base shows the wrapper's caption next to the icon.
        /// </summary>
        public Measure_AreaItemControl(Measure_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            Measure = wrapper;
        }

        public new Measure_AreaItemWrapper Measure { get; private set; }
    }
}
