namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Lanvafen.Analytics.WebViewer.Olap.Utility;

    /// <summary>
    /// Характеризует выбранный элемент грида
    /// </summary>
    public class HeaderMemberInfo
    {
        /// <summary>
        /// Список соседних членов текущего члена
        /// </summary>
        private List<NeigborsMemberData> neighbors;

        /// <summary>
        /// Уникальное имя текущего члена
        /// </summary>
        private string uniqueName;
        
        /// <summary>
        /// Уникальное имя иерархии
        /// </summary>
        private string hierarchyUniqueName;

        /// <summary>
        /// Уникальные имена родительских членов
        /// </summary>
        private List<string> ancestors;

        /// <summary>
        /// Тип оси
        /// </summary>
        private AxisType axisType;

        /// <summary>
        /// Получает или задает Список соседних членов текущего члена
        /// </summary>
        [JsonProperty("neighbors")]
        public List<NeigborsMemberData> Neighbors
        {
            get
            {
                // This is null, not empty, when the JSON has no "neighbors" key, since the field
                // has no initializer. Readers must handle both cases.
                return this.neighbors;
            }

            set
            {
                this.neighbors = value;
            }
        }

        /// <summary>
        /// Получает или задает уникальное имя текущего члена
        /// </summary>
        [JsonProperty("uniqueName")]
        public string UniqueName
        {
            get
            {
                return this.uniqueName;
            }

            set
            {
                this.uniqueName = value;
            }
        }

        /// <summary>
        /// Получает или задает уникальное имя иерархии
        /// </summary>
        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName
        {
            get
            {
                return this.hierarchyUniqueName;
            }

            set
            {
                this.hierarchyUniqueName = value;
            }
        }

        /// <summary>
        /// Получает или задает Уникальные имена родительских членов
        /// </summary>
        [JsonProperty("ancestors")]
        public List<string> Ancestors
        {
            get
            {
                // As with Neighbors, this may be null. The order of the ancestor names is taken as
                // sent in the JSON array.
                return this.ancestors;
            }

            set
            {
                this.ancestors = value;
            }
        }

        /// <summary>
        /// Получает или задает тип оси
        /// </summary>
        [JsonProperty("axisType")]
        [JsonConverter(typeof(CamelCaseStringEnumConverter))]
        public AxisType AxisType
        {
            get
            {
                return this.axisType;
            }

            set
            {
                // This is serialized as a camel-case string through the converter. When the key is
                // absent, it defaults to Columns, the first enum member.
                this.axisType = value;
            }
        }
    }
}
