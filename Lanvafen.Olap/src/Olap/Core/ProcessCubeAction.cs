/*
 * Describes a cube-processing control request as an action kind plus its arguments in serialized
 * form. The argument classes form one hierarchy: every request carries a connection id, and the
 * cube-specific requests add a database and cube name on top of it.
 */
using Lanvafen.Olap.Core.Common;
namespace Lanvafen.Olap.Core
{
    public class ProcessCubeControlAction : OlapActionBase
    {
        public ProcessCubeActionKind ProcessCubeActionKind { get; set; }

        public string SerializedArgs { get; set; }
    }
    public class ProcessCubeControlActionBaseArgs
    {
        // Id соединения
        public string ConnectionId { get; set; }
    }
    public class ProcessCubeControlActionArgs : ProcessCubeControlActionBaseArgs
    {
        public string DatabaseName { get; set; }
        public string CubeName { get; set; }
    }
    /// <summary>
    /// Adds a UI culture name to the database and cube names.
    /// </summary>
    public class GetProcessCubeDateArgs : ProcessCubeControlActionArgs
    {
        public string UICultureName { get; set; }
    }
    public class RefreshCubeArgs : ProcessCubeControlActionArgs
    {
    }
    public class CancelProcessCubeArgs : ProcessCubeControlActionBaseArgs
    {
    }
    public class CheckDataBaseNameArgs : ProcessCubeControlActionBaseArgs
    {
        public string DatabaseName { get; set; }
    }
}
