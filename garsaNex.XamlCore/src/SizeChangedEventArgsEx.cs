/*
 * Event arguments carrying an element's previous and new size in two readonly fields, set once by
 * the constructor.
 */
using System;
using System.Windows;

namespace garsaNex.XamlCore
{
    public class SizeChangedEventArgsEx : EventArgs
    {
        public readonly Size NewSize;
        public readonly Size OldSize;

        public SizeChangedEventArgsEx(Size oldSize, Size newSize)
        {
            OldSize = oldSize;
            NewSize = newSize;
        }
    }
}
