// Stand-in for AMO's Cube: a cube of a sample database. Processing it stamps LastProcessed, between a
// ProgressReportBegin and a ProgressReportEnd event of the server's session trace.
using System;

namespace Microsoft.AnalysisServices
{
    public sealed class Cube
    {
        private readonly Server _server;
        private readonly string _database;
        private readonly string _name;

        internal Cube(Server server, string database, string name)
        {
            _server = server;
            _database = database;
            _name = name;
        }

        public DateTime LastProcessed
        {
            get { return SampleCatalog.GetLastProcessed(_database, _name); }
        }

        /// <summary>The stand-in's cubes are built from their facts alone, so each can always be processed in full.</summary>
        public bool CanProcess(ProcessType processType)
        {
            return processType == ProcessType.ProcessFull;
        }

        public void Process(ProcessType processType)
        {
            _server.Process(this);
        }

        internal void Run()
        {
            _server.SessionTrace.Raise(TraceEventClass.ProgressReportBegin, string.Format("Started processing the '{0}' cube.", _name));
            SampleCatalog.SetLastProcessed(_database, _name, DateTime.Now);
            _server.SessionTrace.Raise(TraceEventClass.ProgressReportEnd, string.Format("Finished processing the '{0}' cube.", _name));
        }
    }
}
