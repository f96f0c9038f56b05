using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Types;
using Newtonsoft.Json;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The conditional formatting of the cells of one member: its conditions, in the order they
    /// apply. A layout and the export options hold it as JSON.
    /// </summary>
    public class CellConditionsDescriptorBase
    {
        public CellConditionsDescriptorBase()
        {
            Conditions = new List<CellConditionBase>();
        }

        public string MemberUniqueName { get; set; }

        public List<CellConditionBase> Conditions { get; set; }

        public static CellConditionsDescriptorBase Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<CellConditionsDescriptorBase>(json);
        }

        /// <summary>
        /// The conditions of the descriptor that the value meets. A cell in a percent format shows
        /// its value times 100, and its conditions are written against what it shows; a cell without
        /// a value (NaN) meets none.
        /// </summary>
        public static List<CellConditionBase> TestToConditions(double value, string formatString, CellConditionsDescriptorBase descriptor)
        {
            if (double.IsNaN(value))
                return new List<CellConditionBase>();
            if (formatString != null && (formatString == "Percent" || formatString.Contains("%")))
                value *= 100;
            return descriptor.Conditions.Where(c => Meets(value, c)).ToList();
        }

        private static bool Meets(double value, CellConditionBase condition)
        {
            var low = condition.Value1;
            var high = condition.Value2;
            switch (condition.ConditionType)
            {
                case CellConditionType.Equal: return value == low;
                case CellConditionType.NotEqual: return value != low;
                case CellConditionType.Less: return value < low;
                case CellConditionType.Greater: return value > low;
                case CellConditionType.GreaterOrEqual: return value >= low;
                case CellConditionType.LessOrEqual: return value <= low;
                case CellConditionType.Between: return value >= low && value <= high;
                case CellConditionType.NotBetween: return value < low || value > high;
                case CellConditionType.BetweenNotIncluding: return value > low && value < high;
                case CellConditionType.NotBetweenNotIncluding: return value <= low || value >= high;
                default: return false;
            }
        }
    }
}
