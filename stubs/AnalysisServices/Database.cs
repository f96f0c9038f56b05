// Stand-in for AMO's Database: a sample database of the stand-in OLAP server.
namespace Microsoft.AnalysisServices
{
    public sealed class Database
    {
        internal Database(Server server, string name)
        {
            Cubes = new CubeCollection(server, name);
        }

        public CubeCollection Cubes { get; private set; }
    }
}
