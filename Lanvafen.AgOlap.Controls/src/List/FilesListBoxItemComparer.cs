using System;
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.List
{
    /// <summary>
    /// Orders folder rows before file rows, each by name, ignoring case.
    /// </summary>
    public class FilesListBoxItemComparer : IComparer<FilesListBoxItem>
    {
        public int Compare(FilesListBoxItem x, FilesListBoxItem y)
        {
            var xIsFile = x.FileDescription != null;
            var yIsFile = y.FileDescription != null;
            if (xIsFile != yIsFile)
                return xIsFile ? 1 : -1;
            return string.Compare(x.FileName, y.FileName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
