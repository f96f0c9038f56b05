using System;

namespace garsaNex.XamlCore.Experimental
{
    /// <summary>
    /// A named and typed value of an expando bag.
    /// </summary>
    public class ExpandoProperty
    {
        public string PropertyName { get; set; }

        public Type PropertyType { get; set; }

        public object Value { get; set; }
    }
}
