namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    using Newtonsoft.Json;
    using Lanvafen.Analytics.WebViewer.Olap.Utility;

    /// <summary>
    /// Характеризует действие пользователя над выбранным элементом грида
    /// </summary>
    public class ActionHeaderDescription
    {
        /// <summary>
        /// Информация о выбранном элементе грида
        /// </summary>
        private HeaderMemberInfo header;
        
        /// <summary>
        /// Тип действия пользователя над выбранным элементом грида
        /// </summary>
        private MemberActionType actionType;

        /// <summary>
        /// Получает или задает информцию о выбранном элементе грида
        /// </summary>
        [JsonProperty("header")]
        public HeaderMemberInfo Header
        {
            get
            {
                // This may be null when the incoming JSON has no "header" key, because the field
                // is never initialized here.
                return this.header;
            }

            set
            {
                this.header = value;
            }
        }

        /// <summary>
        /// Получает или задает тип действия пользователя над выбранным элементом грида
        /// </summary>
        [JsonConverter(typeof(CamelCaseStringEnumConverter))]
        [JsonProperty("actionType")]
        public MemberActionType ActionType
        {
            get
            {
                return this.actionType;
            }

            set
            {
                // The action arrives as a camel-case string through CamelCaseStringEnumConverter.
                // When the key is absent, the default is Expand, the first enum member.
                this.actionType = value;
            }
        }
    }
}
