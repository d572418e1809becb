using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Melvator.Struct;

namespace Melvator.Tests
{
    /// <summary>
    /// The game server stand-in in its own process on a free port, serving a copy of data/ whose config (the server info, the pages) names it.
    /// </summary>
    public sealed class GameServerProcess : IDisposable
    {
        private readonly Process process;

        public GameServerProcess()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.Url = "http://127.0.0.1:" + port;

            string data = Path.Combine(Path.GetTempPath(), "melvator-server-" + port);
            CopyDirectory(Path.Combine(TestGame.RepositoryPath, "data"), data);
            foreach (string config in Directory.GetFiles(Path.Combine(data, "config")))
            {
                File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:6601", this.Url));
            }

            this.process = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), port, data))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // it says so once it listens: a connection while its HttpListener starts can crash it, so none is tried before
            var listening = new ManualResetEventSlim();
            this.process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("GameServer on"))
                {
                    listening.Set();
                }
            };
            this.process.BeginOutputReadLine();

            if (listening.Wait(TimeSpan.FromMinutes(1)))
            {
                return;
            }
            throw new TimeoutException("the game server stand-in did not start");
        }

        public string Url { get; private set; }

        /// <summary>
        /// Sets a flag of the app info that the stand-in serves (its copy of data/config), as another build has it.
        /// </summary>
        public void SetAppInfoFlag(string flag, bool value)
        {
            string file = Path.Combine(Path.GetTempPath(), "melvator-server-" + new Uri(this.Url).Port, AppInfo.GetFileName(Version.DeployTarget));
            var infos = JArray.Parse(File.ReadAllText(file));
            foreach (var info in infos)
            {
                info["Flags"][flag] = value;
            }
            File.WriteAllText(file, infos.ToString());
        }

        public void Dispose()
        {
            if (!this.process.HasExited)
            {
                this.process.Kill();
                this.process.WaitForExit();
            }
        }

        private static void CopyDirectory(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dir.Replace(from, to));
            }
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(from, to), true);
            }
        }
    }
}
