/*
 * Kinds of call result content; Unknown is the zero default.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum InvokeContentType
    {
        Unknown,
        MultidimData,
        UpdateResult,
        Error,
        AdomdException,
        StorageError
    }
}
