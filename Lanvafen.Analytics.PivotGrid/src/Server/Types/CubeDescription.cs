namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    using Newtonsoft.Json;

    /// <summary>
    /// Характеризует куб OLAP
    /// </summary>
    public class CubeDescription
    {
        /// <summary>
        /// Название куба
        /// </summary>
        private string caption;

        /// <summary>
        /// Имя куба
        /// </summary>
        private string name;

        /// <summary>
        /// Инициализирует новый экземпляр класса CubeDescription, заполняя имя
        /// </summary>
        /// <param name="caption">Название куба</param>
        public CubeDescription(string caption)
        {
            // Caption is stored exactly as given, with no trimming or null check; a null caption
            // still yields a Name of "[]", because string concatenation treats null as empty.
            this.Caption = caption;

            // The name is always derived from the caption by wrapping it in square brackets, so a
            // caption of Sales gives the name [Sales]. A closing bracket inside the caption is not
            // escaped.
            this.Name = "[" + caption + "]";
        }

        /// <summary>
        /// Получает название куба
        /// </summary>
        [JsonProperty("caption")]
        public string Caption
        {
            get
            {
                return this.caption;
            }

            // The setters are private, so after construction the caption and the name cannot drift
            // apart from outside the class.
            private set
            {
                this.caption = value;
            }
        }

        /// <summary>
        /// Получает имя куба
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get
            {
                return this.name;
            }

            private set
            {
                this.name = value;
            }
        }
    }
}
