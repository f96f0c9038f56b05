namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    /// <summary>
    /// Представляет источник данных
    /// </summary>
    public class OlapItemDataSource
    {
        /// <summary>
        /// Строка подключения к источнику данных
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Запрос к источнику данных
        /// </summary>
        private string query;

        /// <summary>
        /// Получает или задает строку подключения к источнику данных
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // This class has no JsonProperty attributes, so under Json.NET's default settings
                // both properties serialize under their PascalCase names.
                return this.connectionString;
            }

            set
            {
                this.connectionString = value;
            }
        }

        /// <summary>
        /// Получает или задает запрос к источнику данных
        /// </summary>
        public string Query
        {
            get
            {
                // The query text is stored unchanged, with no validation or null check.
                return this.query;
            }

            set
            {
                this.query = value;
            }
        }
    }
}
