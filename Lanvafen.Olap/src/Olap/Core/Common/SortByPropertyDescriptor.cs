using System;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Sorts the members of a hierarchy by one of their properties (the caption, for one).
    /// </summary>
    public class SortByPropertyDescriptor : SortDescriptor, ICloneable
    {
        public string Property { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as SortByPropertyDescriptor;
            return other != null && other.Property == Property && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return (Property ?? string.Empty).GetHashCode() ^ Type.GetHashCode();
        }
    }
}
