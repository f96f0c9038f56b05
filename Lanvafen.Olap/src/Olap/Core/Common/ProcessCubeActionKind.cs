/*
 * Kinds of cube-processing request, from a database-name check to a trace.
 */
namespace Lanvafen.Olap.Core.Common
{
    public enum ProcessCubeActionKind
    {
        CheckDataBaseName,
        ProcessCube,
        CancelProcessCube,
        GetProcessCubeDate,
        RefreshCube,
        GetTrace
    }
}
