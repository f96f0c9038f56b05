namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Представляет информацию о соседних членах
    /// </summary>
    public class NeigborsMemberData
    {
        /// <summary>
        /// Уникальное имя члена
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
        /// Получает или задает Уникальное имя члена
        /// </summary>
        [JsonProperty("uniqueName")]
        public string UniqueName
        {
            get
            {
                // The shape mirrors the uniqueName, hierarchyUniqueName and ancestors keys of
                // HeaderMemberInfo, so JSON for a neighbour uses the same property names as JSON
                // for the selected header.
                return this.uniqueName;
            }

            set
            {
                this.uniqueName = value;
            }
        }

        /// <summary>
        /// Получает или задает Уникальное имя иерархии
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
                // This is null when the JSON has no "ancestors" key; no empty list is created
                // here.
                return this.ancestors;
            }

            set
            {
                this.ancestors = value;
            }
        }
    }
}
