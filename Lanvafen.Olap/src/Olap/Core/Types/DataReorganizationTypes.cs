/*
 * One reorganization kind, MergeHeader, which is also the zero default.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum DataReorganizationTypes
    {
        MergeHeader
    }
}
