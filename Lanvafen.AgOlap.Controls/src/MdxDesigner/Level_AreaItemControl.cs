/*
 * Shows a level area item through FilteredItemControl. It keeps the wrapper typed as
 * Level_AreaItemWrapper.
 */
using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A level in a designer area.
    /// </summary>
    public class Level_AreaItemControl : FilteredItemControl
    {
        /// <summary>
        /// Without an icon given, the level image from UriResources is used.
        /// </summary>
        public Level_AreaItemControl(Level_AreaItemWrapper wrapper)
            : this(wrapper, UriResources.Images.Level_01_16)
        {
        }

        public Level_AreaItemControl(Level_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            // This is the same wrapper that the base receives.
            Level = wrapper;
        }

        public Level_AreaItemWrapper Level { get; private set; }
    }
}
