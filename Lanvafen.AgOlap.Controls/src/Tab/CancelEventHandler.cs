using System.ComponentModel;

namespace Lanvafen.AgOlap.Controls.Tab
{
    /// <summary>
    /// Обработчик событий закрытия для TabItemControl.
    /// </summary>
    /// <param name="sender">Источник события.</param>
    /// <param name="e">Аргументы события.</param>
    public delegate void CancelEventHandler(object sender, CancelEventArgs e);
}
