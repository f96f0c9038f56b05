// Stand-in for CassiniDev4.exe, the local ASP.NET web server that CassiniWebServerStarter starts (not to be had here).
// It hands on to Debian's: fastcgi-mono-server4 runs the site of /path: on a free local port, and nginx listens on
// 127.0.0.1:<the /port: given> and passes every request to it. It stays up as long as both run, and ends both when one
// of them ends or when it is told to stop (SIGTERM, SIGINT). Its other options (/log+, /silent-, /portMode:) are ignored.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Mono.Unix;
using Mono.Unix.Native;

namespace CassiniDev
{
    static class Program
    {
        static int Main(string[] args)
        {
            var path = Path.GetFullPath(GetOption(args, "path") ?? ".");
            var port = GetOption(args, "port") ?? "80";
            var fastCgiPort = GetFreePort();

            var nginxPrefix = Path.Combine(Path.GetTempPath(), "CassiniDev4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(nginxPrefix);
            var nginxConfig = Path.Combine(nginxPrefix, "nginx.conf");
            File.WriteAllText(nginxConfig, string.Join("\n",
                "daemon off;",
                "worker_processes 1;",
                "pid " + nginxPrefix + "/nginx.pid;",
                "error_log " + nginxPrefix + "/error.log;",
                "events { worker_connections 64; }",
                "http {",
                "  access_log off;",
                "  client_body_temp_path " + nginxPrefix + "/body;",
                "  fastcgi_temp_path " + nginxPrefix + "/fastcgi;",
                "  proxy_temp_path " + nginxPrefix + "/proxy;",
                "  uwsgi_temp_path " + nginxPrefix + "/uwsgi;",
                "  scgi_temp_path " + nginxPrefix + "/scgi;",
                "  client_max_body_size 100m;",
                "  server {",
                "    listen 127.0.0.1:" + port + ";",
                "    root " + path + ";",
                "    location / {",
                "      include /etc/nginx/fastcgi_params;",
                "      fastcgi_param PATH_INFO \"\";",
                "      fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name;",
                "      fastcgi_pass 127.0.0.1:" + fastCgiPort + ";",
                "    }",
                "  }",
                "}", ""));

            var fastCgi = Start("fastcgi-mono-server4", "/applications=/:" + path + " /socket=tcp:127.0.0.1:" + fastCgiPort);
            var nginx = Start("nginx", "-p " + nginxPrefix + " -c " + nginxConfig);
            Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", path, port);

            var stopSignals = new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) };
            while (!fastCgi.HasExited && !nginx.HasExited && UnixSignal.WaitAny(stopSignals, 500) == 500)
            {
            }

            Stop(nginx);
            Stop(fastCgi);
            Directory.Delete(nginxPrefix, true);
            return 0;
        }

        // Options come as /name:value.
        static string GetOption(string[] args, string name)
        {
            var prefix = "/" + name + ":";
            return args.Where(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Substring(prefix.Length)).LastOrDefault();
        }

        static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Process Start(string fileName, string arguments)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
        }

        static void Stop(Process process)
        {
            if (!process.HasExited)
            {
                Syscall.kill(process.Id, Signum.SIGTERM);
                if (!process.WaitForExit(10000))
                    process.Kill();
            }
        }
    }
}
