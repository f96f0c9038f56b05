using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// Декоратор элементов PivotGrid таблицы.
    /// </summary>
    public interface IPivotGridItemDecorator<T>
    {
        /// <summary>
        /// Обновить состояние декоратора.
        /// </summary>
        void Update(UIElementCollection container, T data);
    }
}
