using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

using Newtonsoft.Json;

using GPSSMobileNewGen.Modals;

namespace GPSSMobileNewGen
{
    /// <summary>
    /// The legality server for PKSM: each client sends one line "gen:version:base64" and is
    /// answered with one line of JSON: ran, success, report and the legalized pokemon.
    /// </summary>
    public class AsynchronousSocketListener
    {
        /// <summary>
        /// Set, it stops the listener and closes its socket.
        /// </summary>
        public static ManualResetEvent stopThread = new ManualResetEvent(false);

        /// <summary>
        /// Starts listening on LegalityPage.Address and LegalityPage.ServerPort on a background
        /// thread.
        /// </summary>
        public AsynchronousSocketListener()
        {
            stopThread.Reset();
            var listener = new TcpListener(LegalityPage.Address, LegalityPage.ServerPort);
            listener.Start();
            new Thread(() =>
            {
                stopThread.WaitOne();
                listener.Stop();
            }) { IsBackground = true }.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                        return;
                    }
                    try
                    {
                        Answer(client);
                    }
                    catch (IOException)
                    {
                        // The client left before its answer.
                    }
                }
            }) { IsBackground = true }.Start();
        }

        static void Answer(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var line = new StreamReader(stream).ReadLine();
                var data = line == null ? null : Hex.PKMFromQR(line);
                object answer;
                if (data == null)
                {
                    answer = new { ran = false, success = false, report = "A pokemon couldn't be read from that text.", pokemon = (string)null };
                }
                else
                {
                    var legality = new Legality();
                    legality.AutoLegality(data.Item1, data.Item2.ToString());
                    if (legality.OkayToRun)
                        legality.LegalizePokemon();
                    var legal = legality.Ran && legality.Successful
                        ? $"{data.Item3}:{(int)data.Item2}:{Convert.ToBase64String(legality.GetLegalPK().DecryptedBoxData)}"
                        : null;
                    answer = new { ran = legality.Ran, success = legality.Successful, report = legality.Report, pokemon = legal };
                }
                var writer = new StreamWriter(stream);
                writer.WriteLine(JsonConvert.SerializeObject(answer));
                writer.Flush();
            }
        }
    }
}
