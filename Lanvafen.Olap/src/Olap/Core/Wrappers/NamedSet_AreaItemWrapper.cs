/*
 * Keeps the Name, Caption and Expression of a cube named set; only Name is used to find it again
 * when captions are synchronised.
 */
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A named set of the cube.
    /// </summary>
    public class NamedSet_AreaItemWrapper : AreaItemWrapper
    {
        public NamedSet_AreaItemWrapper()
        {
        }

        public NamedSet_AreaItemWrapper(NamedSetInfo namedSetInfo)
        {
            Name = namedSetInfo.Name;
            Expression = namedSetInfo.Expression;
            Caption = namedSetInfo.Caption;
        }

        public string Name { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// Looked up by Name, not by Expression; a null result keeps Caption.
        /// </summary>
        protected override InfoBase FindInfo(CubeDefInfo cube)
        {
            return cube.GetNamedSet(Name);
        }
    }
}
