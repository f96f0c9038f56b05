/*
 * Keeps one open ADOMD connection per connection id and hands it out under a lock, so callers
 * share connections safely across threads. Each call opens a missing connection or replaces one
 * that is not in the Open state. It then probes the connection by reading the cube captions and
 * reconnects if the probe throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using garsaNex.Core.Extensions;
namespace Lanvafen.Web.Olap
{
    public class AdomdConnectionPool : IAdomdConnectionPool
    {
        private readonly Dictionary<string, AdomdConnection> _connections = new Dictionary<string, AdomdConnection>();
        public AdomdConnection GetConnection(ConnectionInfo connectionInfo)
        {
            // Locking on the dictionary serializes both the lookup and the reconnect steps.
            lock (_connections)
            {

                var sessionID = connectionInfo.ConnectionID;
                string connString = connectionInfo.ConnectionString;
                Trace.TraceInformation("Session Id: {0}", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                // Entries are keyed by connection id alone, so a later call with the same id but a
                // different connection string still gets the stored connection for as long as it
                // stays usable.
                var connection = _connections.GetValueOrDefault(sessionID, null);
                if (connection == null)
                {
                    connection = new AdomdConnection(connString);
                    connection.Open();
                    _connections[sessionID] = connection;
                }
                if (connection.State != ConnectionState.Open)
                {
                    // A connection in a state other than Open or Closed, such as Broken, is closed
                    // before being replaced.
                    if (connection.State != ConnectionState.Closed)
                        connection.Close(true);
                    connection = new AdomdConnection(connString);
                    connection.Open();
                    _connections[sessionID] = connection;
                }

                try
                {
                    // Enumerating the cubes makes a round trip to the server, which detects a
                    // connection that reports Open but no longer works.
                    foreach (CubeDef cube in connection.Cubes)
                    {
                        var item = cube.Caption;
                    }
                }
                catch (Exception)
                {
                    if (connection.State != ConnectionState.Closed)
                        connection.Close(true);
                    connection = new AdomdConnection(connString);
                    connection.Open();
                    _connections[sessionID] = connection;
                }


                return connection;

            }
        }
    }
    
}
