using System;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Тип объекта, помещаемого в зону.
    /// </summary>
    [Flags]
    public enum DataType
    {
        /// <summary>
        /// Измерение.
        /// </summary>
        Measure = 1,
        /// <summary>
        /// Размерность.
        /// </summary>
        Dimension = 2,
        /// <summary>
        /// Иерархия.
        /// </summary>
        Hierarchy = 4,
        /// <summary>
        /// Уровень.
        /// </summary>
        Level = 8
    }
}
