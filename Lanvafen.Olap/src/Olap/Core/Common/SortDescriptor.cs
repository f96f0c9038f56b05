using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A sort of a grid's members: Type gives the direction.
    /// </summary>
    public abstract class SortDescriptor
    {
        public SortTypes Type { get; set; }
    }
}
