using System;
using System.Collections.Generic;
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
        /// <summary>Where the phone finds the GPSS server: the stand-in, started once.</summary>
        public static string GpssUrl = StartServer();

        static string StartServer()
        {
            var port = FreePort();
            GpssServer.GpssServer.Start(port);
            return $"http://127.0.0.1:{port}/";
        }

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
        /// start, then one a command, each with what was printed before it. A delegate among the
        /// lines runs when the phone asks for the line after it.
        /// </summary>
        public static string[] RunIn(string folder, params object[] input)
        {
            Environment.SetEnvironmentVariable("PHONE_FOLDER", folder);
            Environment.SetEnvironmentVariable("GPSS_URL", GpssUrl);
            // A new process would start with the default search.
            PokemonViewModel.NextSearch = new SearchArgs();
            var (stdin, stdout, context) = (Console.In, Console.Out, SynchronizationContext.Current);
            var output = new StringWriter();
            Console.SetIn(new Script(input));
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

        public static string[] Run(params object[] input) => RunIn(NewFolder(), input);

        public static MainPage AppMainPage => (MainPage)Xamarin.Forms.Application.Current.MainPage;

        class Script : TextReader
        {
            readonly Queue<object> lines;

            public Script(object[] lines) => this.lines = new Queue<object>(lines);

            public override string ReadLine()
            {
                while (lines.Count > 0 && lines.Peek() is Delegate)
                    ((Delegate)lines.Dequeue()).DynamicInvoke();
                return lines.Count > 0 ? (string)lines.Dequeue() : null;
            }
        }

        /// <summary>The list's items on a screen: the lines of "name | species | OT | level".</summary>
        public static string[] Items(string screen) =>
            screen.Split('\n').Where(line => line.Split(" | ").Length == 4).ToArray();
    }
}
