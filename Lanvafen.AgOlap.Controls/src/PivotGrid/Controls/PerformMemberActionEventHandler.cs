using Lanvafen.Olap.Core.Helpers;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// Обработчик события на выполнение действия над элементом.
    /// </summary>
    /// <param name="sender">Инициатор события.</param>
    /// <param name="args">Аргументы события.</param>
    public delegate void PerformMemberActionEventHandler(object sender, PerformMemberActionArgs args);
}
