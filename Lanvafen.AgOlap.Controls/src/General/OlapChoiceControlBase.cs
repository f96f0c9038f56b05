using Lanvafen.Olap.Core.Interfaces;


namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Базовый класс для контролов с параметрами для загрузки метаданных.
    /// </summary>
    public class OlapChoiceControlBase : ChoiceControlBase
    {
        /// <summary>
        /// Класс, загружающий данные с сервера.
        /// </summary>
        public virtual IDataLoader OlapDataLoader { get; set; }
    }
}
