using Lanvafen.AgOlap.Controls.PivotGrid.Controls;

namespace Lanvafen.AgOlap.Controls.ValueCopy
{
    /// <summary>
    /// Тип копирования значений
    /// </summary>
    public enum ValueCopyTypes
    {
        /// <summary>
        /// копирование значения из источника на все ячейки назначения
        /// </summary>
        CopyValueFromSource = 0,

        /// <summary>
        /// распределение значения источника пропорционально интегральным характеристикам , которые в свою 
        /// очередь можно указать либо из существующих мер в кубе , либо собственные интегральные характеристики
        /// </summary>
        DeliveryValuePropotrionalSource = 1
    }
}
