using System;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A request for the filter of an area item: in a window, or only to load the captions of the
    /// members it holds.
    /// </summary>
    public class ShowFilterEventArgs : EventArgs
    {
        public ShowFilterEventArgs(bool isWindowShow)
        {
            IsWindowShow = isWindowShow;
        }

        public bool IsWindowShow { get; private set; }
    }
}
