using MemberActionEventArgs = Lanvafen.Olap.Core.Helpers.PerformMemberActionArgs;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// Обработчик события наступления действия на элементе.
    /// </summary>
    /// <param name="sender">Инициатор события.</param>
    /// <param name="args">Аргументы события.</param>
    public delegate void MemberActionEventHandler(object sender, MemberActionEventArgs args);
}
