/*
 * Composite key of a unique name plus an ordered list of left-side unique names, compared by value
 * so it can key hash-based collections. The list is kept by reference, so changing it after the
 * key is inserted changes the hash and breaks lookups.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    internal class KeyAxis
    {
        public KeyAxis(string uniqueName, List<string> leftUniqueNames)
        {
            UniqueName = uniqueName;
            LeftUniqueNames = leftUniqueNames;
        }
        
        public string UniqueName { get; private set; }
        public List<string> LeftUniqueNames { get; private set; }

        protected bool Equals(KeyAxis other)
        {
            return string.Equals(UniqueName, other.UniqueName)
                   && LeftUniqueNames.SequenceEqual(other.LeftUniqueNames);
        }
        public override int GetHashCode()
        {
            return ((UniqueName != null ? UniqueName.GetHashCode() : 0) * 397)
                 ^ ((LeftUniqueNames != null && LeftUniqueNames.Count > 0 ? GetAdvHashCode(LeftUniqueNames) : 0));

        }
        /// <summary>
        /// Each element's hash times 397 is XORed in, so ("A", ["x","y"]) and ("A", ["y","x"]) hash
        /// alike, yet Equals separates them because SequenceEqual checks order.
        /// </summary>
        private int GetAdvHashCode(List<string> leftUniqueNames)
        {

            int result = (leftUniqueNames[0].GetHashCode()*397);
            for (int i = 1; i < leftUniqueNames.Count; i++)
            {
                result = (leftUniqueNames[i].GetHashCode() * 397)^result;
            }
            return result;

        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((KeyAxis)obj);
        }
    }

}
