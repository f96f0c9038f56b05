/*
 * Groups the cell conditions for one member, named by MemberUniqueName. Conditions stays null when
 * the JSON has no "conditions" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.CustomCellsConditions
{
    public class CellConditionsDescriptor
    {
        [JsonProperty("memberUniqueName")]
        public string MemberUniqueName { get; set; }

        [JsonProperty("conditions")]
        public List<CellCondition> Conditions { get; set; }
    }
}
