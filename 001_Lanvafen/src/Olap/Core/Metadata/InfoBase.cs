using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// Common base of the metadata objects of a cube.
    /// </summary>
    public abstract class InfoBase : IMdxSupport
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
    }
}
