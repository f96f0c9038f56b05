using System;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// Common base of the metadata objects of a cube. The objects order by caption, as the cube
    /// tree shows them.
    /// </summary>
    public abstract class InfoBase : IMdxSupport, IComparable
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public string UniqueName { get; set; }

        /// <summary>
        /// How the object is named in MDX.
        /// </summary>
        public virtual string ToMdxString()
        {
            return UniqueName;
        }

        public int CompareTo(object obj)
        {
            return string.Compare(Caption, ((InfoBase)obj).Caption, StringComparison.CurrentCulture);
        }
    }
}
