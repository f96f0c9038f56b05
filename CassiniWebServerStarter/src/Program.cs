using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

namespace CassiniWebServerStarter
{
    static class Program
    {
        /// The main entry point for the application.
        [STAThread]
        static void Main()
        {
            Starter oStarter = new Starter();
            oStarter.Start();
        }
    }

    class Starter
    {
        private Process _pCassiniWebServer;

        private string GetCassiniWebServer()
        { 
            // CodeBase is a file URI, so the directory comes back prefixed with "file:", which is
            // stripped to get a plain path.
            string cassiniWebServer = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (cassiniWebServer != null)
                cassiniWebServer = cassiniWebServer.Replace("file:", "");

            return cassiniWebServer;
        }   
        
        private bool CheckCassiniWebServer()
        {
            bool bExists = false;

            // Matching is by the process name; if several match, the last one found is kept.
            foreach (Process clsProcess in Process.GetProcessesByName("CassiniDev4"))
            {
                _pCassiniWebServer = clsProcess;
                bExists = true;
            }

            return bExists;
        }

        public void Start()
        {
            string projectPath = GetCassiniWebServer();
            string cassiniWebServer = projectPath + "\\Cassini4\\CassiniDev4.exe";

            Directory.SetCurrentDirectory(projectPath);

            bool cassiniProcessExists = CheckCassiniWebServer();
            if (!cassiniProcessExists)
            {
                // The server serves the working directory (/path:.), so it must already be the
                // executable's folder; port 16356 must match the URL below.
                _pCassiniWebServer = Process.Start(cassiniWebServer, "/log+ /path:. /silent- /port:16356 /portMode:Specific");
                // Waits until the new server's message loop is idle before checking that it
                // responds.
                if (_pCassiniWebServer != null)
                    _pCassiniWebServer.WaitForInputIdle();
            }

            if (_pCassiniWebServer != null && _pCassiniWebServer.Responding)
                Process.Start("http://localhost:16356");
        }
    }
}
