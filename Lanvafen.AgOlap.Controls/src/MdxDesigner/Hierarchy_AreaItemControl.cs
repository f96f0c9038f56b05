/*
 * Shows a hierarchy area item through FilteredItemControl with the hierarchy icon. It keeps the
 * wrapper typed as Hierarchy_AreaItemWrapper.
 */
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A hierarchy in a designer area.
    /// </summary>
    public class Hierarchy_AreaItemControl : FilteredItemControl
    {
        public Hierarchy_AreaItemControl(Hierarchy_AreaItemWrapper wrapper)
            : base(wrapper, UriResources.GetImage("/lanvafen.olap;component/Controls/Images/Hierarchy16.png"))
        {
            // This is the same wrapper that the base receives.
            Hierarchy = wrapper;
        }

        public Hierarchy_AreaItemWrapper Hierarchy { get; private set; }
    }
}
