/*
 * Error kinds that are reported by name rather than by a server number.
 */
namespace Lanvafen.Olap.Core.Exceptions
{
    public enum ADOMDCustomErrorCode
    {
        OutOfMemoryException
    }
}
