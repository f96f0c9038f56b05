using System;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// An event about one item of a designer area.
    /// </summary>
    public class AreaItemArgs : EventArgs
    {
        public AreaItemArgs(AreaItemControl itemControl)
        {
            ItemControl = itemControl;
        }

        public AreaItemControl ItemControl { get; private set; }
    }
}
