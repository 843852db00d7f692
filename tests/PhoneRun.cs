using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Xunit;

using GPSSMobileNewGen.GPSS;
using GPSSMobileNewGen.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GPSSMobileNewGen.Tests
{
    /// <summary>
    /// Runs the program as README starts it: the GPSS server's stand-in (once, in-process) and the
    /// phone's stand-in reading the commands.
    /// </summary>
    static class PhoneRun
    {
        public static readonly int ServerPort = FreePort();
        static readonly HttpListener server = GpssServer.GpssServer.Start(ServerPort);

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A new phone folder, for a first start.</summary>
        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid())).FullName;

        /// <summary>
        /// Starts the phone with these input lines and returns its screens: the first one at the
        /// start, then one a command, each with what was printed before it.
        /// </summary>
        public static string[] RunIn(string folder, params string[] input)
        {
            Environment.SetEnvironmentVariable("PHONE_FOLDER", folder);
            Environment.SetEnvironmentVariable("GPSS_URL", $"http://127.0.0.1:{ServerPort}/");
            // A new process would start with the default search.
            PokemonViewModel.NextSearch = new SearchArgs();
            var (stdin, stdout, context) = (Console.In, Console.Out, SynchronizationContext.Current);
            var output = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", input) + "\n"));
            Console.SetOut(output);
            try
            {
                Host.Phone.Main(new string[0]);
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                SynchronizationContext.SetSynchronizationContext(context);
            }
            return output.ToString().Split("\n> ");
        }

        public static string[] Run(params string[] input) => RunIn(NewFolder(), input);

        /// <summary>The list's items on a screen: the lines of "name | species | OT | level".</summary>
        public static string[] Items(string screen) =>
            screen.Split('\n').Where(line => line.Split(" | ").Length == 4).ToArray();
    }
}
