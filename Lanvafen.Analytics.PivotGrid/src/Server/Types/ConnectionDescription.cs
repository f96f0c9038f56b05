namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    /// <summary>
    /// Характеризует параметры подключения к источнику данных
    /// </summary>
    public class ConnectionDescription
    {
        /// <summary>
        /// Строка подключения к источнику данных
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Имя куба, выступающего источником данных
        /// </summary>
        private string cubeName;

        /// <summary>
        /// Получает или задает строку подключения к источнику данных
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // There are no JSON attributes here, so Json.NET's default serialization uses the
                // PascalCase property name ConnectionString.
                return this.connectionString;
            }

            set
            {
                this.connectionString = value;
            }
        }

        /// <summary>
        /// Получает или задает имя куба, выступающего источником данных
        /// </summary>
        public string CubeName
        {
            get
            {
                // The value is kept as given. No brackets are added, unlike CubeDescription.Name.
                return this.cubeName;
            }

            set
            {
                this.cubeName = value;
            }
        }
    }
}
