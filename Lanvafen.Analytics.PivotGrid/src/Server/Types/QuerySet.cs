namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    using Newtonsoft.Json;

    /// <summary>
    /// Представляет набор данных, содержащий начальное и текущий запросы
    /// </summary>
    public class QuerySet
    {
        /// <summary>
        /// Начальный запрос
        /// </summary>
        private string initialQuery;
        
        /// <summary>
        /// Текущий запрос
        /// </summary>
        private string query;

        /// <summary>
        /// Инициализирует новый экземпляр класса QuerySet
        /// </summary>
        /// <param name="initialQuery">Начальный запрос</param>
        /// <param name="query">Текущий запрос</param>
        public QuerySet(string initialQuery, string query)
        {
            // Both values are stored as given, with no check that either is non-null or that they
            // differ; the two setters can later change them independently.
            this.InitialQuery = initialQuery;
            // The current query starts out as the second argument. It is not copied from the
            // initial one, so callers decide whether the two start equal.
            this.Query = query;
        }

        /// <summary>
        /// Получает или задает начальный запрос
        /// </summary>
        [JsonProperty("initialQuery")]
        public string InitialQuery
        {
            get
            {
                return this.initialQuery;
            }

            set
            {
                this.initialQuery = value;
            }
        }

        /// <summary>
        /// Получает или задает текущий запрос
        /// </summary>
        [JsonProperty("query")]
        public string Query
        {
            get
            {
                return this.query;
            }

            set
            {
                this.query = value;
            }
        }
    }
}
