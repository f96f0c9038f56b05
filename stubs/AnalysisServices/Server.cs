// Stand-in for AMO's Server: a connection to the stand-in OLAP server (Data Source=localhost) and its sample databases.
// With CaptureXml set, Process is held back until ExecuteCaptureLog runs it, as AMO captures the commands it would send.
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Microsoft.AnalysisServices
{
    public sealed class Server
    {
        private readonly List<Cube> _captured = new List<Cube>();

        public Server()
        {
            SessionTrace = new SessionTrace();
        }

        public DatabaseCollection Databases { get; private set; }

        public string SessionID { get; private set; }

        public bool CaptureXml { get; set; }

        public SessionTrace SessionTrace { get; private set; }

        public void Connect(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object server;
            builder.TryGetValue("Data Source", out server);
            if (!string.Equals(Convert.ToString(server), "localhost", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(string.Format("A connection cannot be made to '{0}': the stand-in OLAP server answers at localhost only.", server));
            Databases = new DatabaseCollection(this);
            SessionID = Guid.NewGuid().ToString();
        }

        public void Disconnect()
        {
            Databases = null;
            SessionID = null;
        }

        public void ExecuteCaptureLog(bool transactional, bool parallel, bool processAffected)
        {
            foreach (var cube in _captured)
                cube.Run();
            _captured.Clear();
        }

        /// <summary>
        /// The stand-in processes a cube within the Process or ExecuteCaptureLog call, so no command of the session is
        /// left running to cancel.
        /// </summary>
        public void CancelCommand(string sessionId)
        {
        }

        internal void Process(Cube cube)
        {
            if (CaptureXml)
                _captured.Add(cube);
            else
                cube.Run();
        }
    }
}
