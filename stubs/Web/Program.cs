// The web stand-in for every outside web server Evvador talks to: the command-line entry.
// Usage: mono Evvador.Web.exe [dataFolder]   (or env EVVADOR_WEB_DATA; default ./Data beside the exe)
// Port from env EVVADOR_WEB_PORT (default 8089); listens on http://*:PORT/ until killed or Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace Evvador.Web
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8089;
            string portText = Environment.GetEnvironmentVariable("EVVADOR_WEB_PORT");
            if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
            {
                Console.Error.WriteLine("EVVADOR_WEB_PORT is not a number: " + portText);
                return 2;
            }

            string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("EVVADOR_WEB_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (!Directory.Exists(data))
            {
                Console.Error.WriteLine("No data folder " + data);
                return 2;
            }

            WebServer server = WebServer.Start(port, data);
            Console.WriteLine("Evvador web stand-in on http://*:{0}/ with data {1}", port, server.DataDirectory);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
