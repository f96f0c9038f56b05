using System;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Событие на получение двойного клика.
    /// </summary>
    /// <param name="sender">Источник.</param>
    /// <param name="e">Аргументы.</param>
    public delegate void MouseDoubleClickEventHandler(object sender, EventArgs e);
}
