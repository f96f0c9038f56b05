using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A set of property values that compares equal to another with the same names and values in
    /// the same order, so that equal sets are stored once.
    /// </summary>
    public abstract class AdomdPropsObjBase : IEquatable<AdomdPropsObjBase>
    {
        private readonly List<KeyValuePair<string, object>> _properties;
        private readonly int _hashCode;

        protected AdomdPropsObjBase(IEnumerable<KeyValuePair<string, object>> properties)
        {
            _properties = properties.ToList();
            _hashCode = _properties.Aggregate(17, (hash, p) => hash * 31 + p.Key.GetHashCode() ^ (p.Value == null ? 0 : p.Value.GetHashCode()));
        }

        public IEnumerable<KeyValuePair<string, object>> Properties
        {
            get { return _properties; }
        }

        public bool Equals(AdomdPropsObjBase other)
        {
            return other != null && other.GetType() == GetType() && _properties.SequenceEqual(other._properties);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AdomdPropsObjBase);
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }
    }
}
