/*
 * Holds what a query transform does to one axis beyond member actions. The evaluator turns
 * HideEmpty into NON EMPTY and a value sort naming a measure into Order, and adds every property
 * name to DIMENSION PROPERTIES.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// What a query transform does to one axis besides the member actions: hide empty tuples, sort
    /// by a tuple's values, and ask for member properties (by hierarchy).
    /// </summary>
    public class AxisTransformInfo
    {
        public bool HideEmpty { get; set; }

        public SortDescriptor MeasuresSort { get; set; }

        public Dictionary<string, List<string>> CustomDimensionProperties { get; set; }

        public AxisTransformInfo Clone()
        {
            // Copies the dictionary and each of its lists, so editing the clone's properties
            // leaves this one's alone; the sort descriptor is shared.
            return new AxisTransformInfo
            {
                HideEmpty = HideEmpty,
                MeasuresSort = MeasuresSort,
                CustomDimensionProperties = CustomDimensionProperties == null
                    ? null
                    : CustomDimensionProperties.ToDictionary(kv => kv.Key, kv => new List<string>(kv.Value))
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as AxisTransformInfo;
            return other != null
                && other.HideEmpty == HideEmpty
                && Equals(other.MeasuresSort, MeasuresSort)
                && SameProperties(other.CustomDimensionProperties, CustomDimensionProperties);
        }

        private static bool SameProperties(Dictionary<string, List<string>> a, Dictionary<string, List<string>> b)
        {
            a = a ?? new Dictionary<string, List<string>>();
            b = b ?? new Dictionary<string, List<string>>();
            // Key order does not matter, but each list must match in order; a null map equals an
            // empty one.
            return a.Count == b.Count && a.All(kv => b.ContainsKey(kv.Key) && b[kv.Key].SequenceEqual(kv.Value));
        }

        public override int GetHashCode()
        {
            // Only HideEmpty is hashed, and Equals also compares it, so equal infos hash alike.
            return HideEmpty.GetHashCode();
        }
    }
}
