/*
 * Keeps the property values of a cell or a member in a dictionary keyed by name. It is filled from
 * PropertyData entries, from an ADOMD.NET cell property collection, or one value at a time. A
 * repeated name replaces the earlier value, and a missing name reads as null.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The property values of a cell or a member, by name.
    /// </summary>
    public class PropertyCollection : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// The default comparer matches names case-sensitively, so a lookup must use the exact
        /// casing that was stored.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public PropertyCollection()
        {
        }

        public PropertyCollection(Dictionary<string, PropertyData> properties)
        {
            // Takes each name from PropertyData.Name, not from the dictionary key.
            foreach (var property in properties.Values)
                AddProperty(property.Name, property.Value);
        }

        public PropertyCollection(CellPropertyCollection cellProperties)
        {
            foreach (CellProperty property in cellProperties)
                AddProperty(property.Name, property.Value);
        }

        public void AddProperty(string name, object value)
        {
            _values[name] = value;
        }

        public void SetPropertyValue(string name, object value)
        {
            _values[name] = value;
        }

        /// <summary>
        /// The value of the property, or null when there is none.
        /// </summary>
        public object GetPropertyValue(string name)
        {
            object value;
            // A missing name and a stored null both return null.
            return _values.TryGetValue(name, out value) ? value : null;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
