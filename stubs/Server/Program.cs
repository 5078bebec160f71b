// Part of the server stand-in (the real ZalmeRo server can't be had): the console program.
// Port and data folder: --port N --data DIR, else ZALMERO_SERVER_PORT (default 5080) and
// ZALMERO_SERVER_DATA (default {temp}/zalmero-server). It runs until Ctrl-C or SIGTERM; it does not
// read standard input, so it keeps running where there is none.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZalmeRoServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = Environment.GetEnvironmentVariable("ZALMERO_SERVER_PORT");
            string data = Environment.GetEnvironmentVariable("ZALMERO_SERVER_DATA");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") portText = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else return Usage("Unknown argument " + args[i]);
            }
            if (args.Length % 2 != 0) return Usage("Missing value after " + args[args.Length - 1]);
            int port = 5080;
            if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 1 || port > 65535))
                return Usage("Bad port " + portText);
            if (string.IsNullOrEmpty(data)) data = Path.Combine(Path.GetTempPath(), "zalmero-server");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            // SIGTERM lets Main close the listener and return.
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });

            using (var server = new ServerStandIn(port, data))
            {
                server.Start();
                Console.WriteLine("ZalmeRo server stand-in listening on " + server.BaseUrl + "/ (data folder " + server.DataFolder + ")");
                Console.Out.Flush();
                stop.WaitOne();
                Console.WriteLine("ZalmeRo server stand-in stopping.");
            }
            return 0;
        }

        static int Usage(string problem)
        {
            Console.Error.WriteLine(problem);
            Console.Error.WriteLine("Usage: ZalmeRoServer [--port N] [--data DIR]");
            return 2;
        }
    }
}
