using System.Collections.Generic;

namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// The child list of a node (axes, WITH items, set elements, function arguments...).
    /// </summary>
    public class MdxObjectList<T> : List<T> where T : MdxObject
    {
    }
}
