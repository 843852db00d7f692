/*
 * Drives the side menu end to end through PhoneRun: each test passes taps, typed answers and check
 * callbacks to Run or RunIn, then asserts on the screens it returns. Records from pokemon.json
 * supply a listed gen 3 pokemon and one that isn't legal, and Legalized holds what legalizing the
 * latter for version E gives. Helpers write pokemon files, compare the shown QR image with a fresh
 * rendering, and query the legality server over TCP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;
using PKHeX.Core;
using PKHeX.Core.AutoMod;
using QRCoder;
using Xamarin.Forms;
using Xunit;

using GPSSMobileNewGen.Modals;
using static GPSSMobileNewGen.Tests.PhoneRun;

namespace GPSSMobileNewGen.Tests
{
    public class SidebarTests
    {
        internal static readonly JArray Records = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "pokemon.json")));
        // A gen 3 pokemon that the server lists, and one whose checksum is wrong.
        static readonly JToken Listed = Records.First(r => (string)r["generation"] == "3" && (bool)r["legal"]);
        static readonly string NotLegal = (string)Records.First(r => (string)r["generation"] == "3" && !(bool)r["legal"])["base_64"];
        /// <summary>
        /// Computed at run time with the legalizer, so expected answers follow the library rather
        /// than a fixed string.
        /// </summary>
        static readonly string Legalized = Convert.ToBase64String(new PK3(Convert.FromBase64String(NotLegal)).Legalize(GameVersion.E).DecryptedBoxData);

        static string Write(string name, byte[] data)
        {
            var path = Path.Combine(NewFolder(), name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>The QR code page on top shows the QR code of this text.</summary>
        internal static void AssertQRCodeShows(string text)
        {
            // The QR page is the last modal pushed, so this must run while it is still on top.
            var page = (QRCodePage)Application.Current.NavigationProxy.ModalStack.Last();
            var shown = new MemoryStream();
            ((StreamImageSource)page.QRImageData).Stream(CancellationToken.None).Result.CopyTo(shown);
            // The expected PNG is rendered with error correction level L and 10 pixels per module,
            // so the bytes match only if the page uses the same text and settings.
            Assert.Equal(new PngByteQRCode(new QRCodeGenerator().CreateQrCode(text, QRCodeGenerator.ECCLevel.L)).GetGraphic(10), shown.ToArray());
        }

        [Fact]
        public void UploadFileTellsTheServersAnswerOrThatItIsNoPokemon()
        {
            // The uploads are: a listed pokemon under an upper-case PK3 extension, a new gen 7
            // file, valid gen 7 bytes under a .txt name, and a .pk7 file of 10 bytes; the last two
            // must both be rejected.
            var screens = Run(
                "menu", "tap Upload file", Write("listed.PK3", Convert.FromBase64String((string)Listed["base_64"])),
                "menu", "tap Upload file", Write("new.pk7", RulesTests.Gen7Pokemon(legal: true)),
                "menu", "tap Upload file", Write("new.txt", RulesTests.Gen7Pokemon(legal: true)),
                "menu", "tap Upload file", Write("short.pk7", new byte[10]));

            Assert.Contains($"uploaded successfully!\nCode: {Listed["code"]}", screens[2]);
            Assert.Contains("uploaded but is pending approval!\nCode: ", screens[4]);
            Assert.Contains("Error: File was not a pokemon file", screens[6]);
            Assert.Contains("Error: File was not a pokemon file", screens[8]);
        }

        [Fact]
        public void UploadQRUploadsWithTheGenerationOfTheText()
        {
            var screens = Run("menu", "tap Upload QR", $"3:E:{Listed["base_64"]}", "menu", "tap Upload QR", "no pokemon");

            Assert.Contains($"uploaded successfully!\nCode: {Listed["code"]}", screens[2]);
            Assert.Contains("A pokemon couldn't be parsed from that QR code!", screens[4]);
        }

        [Fact]
        public void QRLegalityCheckerShowsTheLegalizedPokemon()
        {
            // The checker returns QR text with the version as a number, so input given as 3:E is
            // expected back as 3:3:.
            var screens = Run("menu", "tap QR legality checker", $"3:E:{NotLegal}",
                () =>
                {
                    AssertQRCodeShows($"3:3:{Legalized}");
                    // The side menu gesture stays off while the QR page is open and comes back
                    // after leaving it.
                    Assert.False(AppMainPage.IsGestureEnabled);
                },
                "back", () => Assert.True(AppMainPage.IsGestureEnabled),
                "menu", "tap QR legality checker", $"3:E:{Listed["base_64"]}",
                "menu", "tap QR legality checker", "3:E:AAAA");

            Assert.Contains("=== Viewing QR code", screens[2]);
            Assert.Contains("Your pokemon is already legal!", screens[5]);
            Assert.Contains("A pokemon couldn't be parsed from that QR code!", screens[7]);
        }

        static JObject AskLegalityServer(string line)
        {
            // One connection per request: a line of QR text goes out and one line of JSON comes
            // back.
            using var client = new TcpClient();
            client.Connect(LegalityPage.Address, LegalityPage.ServerPort);
            var stream = client.GetStream();
            var writer = new StreamWriter(stream);
            writer.WriteLine(line);
            writer.Flush();
            return JObject.Parse(new StreamReader(stream).ReadLine());
        }

        [Fact]
        public void LegalityServerAnswersWhileItIsOn()
        {
            var screens = Run("menu", "tap PKSM legality server", "tap Launch server",
                () =>
                {
                    var answer = AskLegalityServer($"3:E:{NotLegal}");
                    Assert.True((bool)answer["ran"] && (bool)answer["success"]);
                    Assert.Equal("Legal!", (string)answer["report"]);
                    Assert.Equal($"3:3:{Legalized}", (string)answer["pokemon"]);
                    answer = AskLegalityServer("no pokemon");
                    // Text that isn't a pokemon still gets an answer, with ran and success false
                    // and no pokemon.
                    Assert.False((bool)answer["ran"] || (bool)answer["success"]);
                    Assert.Null((string)answer["pokemon"]);
                },
                "tap Stop server", () => Assert.ThrowsAny<Exception>(() => AskLegalityServer($"3:E:{NotLegal}")),
                "tap Launch server", "tap Exit page", () => Assert.ThrowsAny<Exception>(() => AskLegalityServer($"3:E:{NotLegal}")));

            Assert.Contains($"IP address: {LegalityPage.Address}\nServer off", screens[2]);
            // The address shown is one that other devices on the network can reach.
            Assert.Equal(AddressFamily.InterNetwork, LegalityPage.Address.AddressFamily);
            Assert.False(IPAddress.IsLoopback(LegalityPage.Address));
            Assert.Contains("Server on\n<Launch server (off)>\n<Stop server>", screens[3]);
            Assert.Contains("Server off", screens[4]);
            Assert.Contains("45 pokemon found", screens[6]);
        }

        [Fact]
        public void CreditsAndDiscord()
        {
            var screens = Run("menu", "tap Credits", "tap Join our Discord!");

            Assert.Contains("[alert] Credits: GarmeRio Team", screens[2]);
            Assert.Contains("Opening https://discord.gg/example", screens[3]);
        }

        [Fact]
        public void PatronCodeIsKeptOnlyAt22CharactersAndSentWithUploads()
        {
            // A GPSS server that finds nothing, refuses every upload and tells which patron code
            // came with it.
            var port = FreePort();
            // Every request gets status 400 with an error body and empty results, so uploads fail
            // with the message Refused.
            var refusing = new HttpListener();
            refusing.Prefixes.Add($"http://127.0.0.1:{port}/");
            refusing.Start();
            string sent = null;
            Task.Run(async () =>
            {
                while (refusing.IsListening)
                {
                    var request = await refusing.GetContextAsync();
                    // The ?? keeps the last header seen, so a later request without one doesn't
                    // clear it.
                    sent = request.Request.Headers["patreon"] ?? sent;
                    request.Response.StatusCode = 400;
                    request.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"error\": \"Refused\", \"pages\": 1, \"total\": 0, \"pokemon\": []}"));
                    request.Response.Close();
                }
            });
            var gpss = GpssUrl;
            // GpssUrl is shared by the runs, so it is put back in finally even when an assert
            // fails.
            GpssUrl = $"http://127.0.0.1:{port}/";
            var code = "ABCDEFGHIJKLMNOPQRSTUV";
            try
            {
                // A 22 character code is kept, a shorter one is refused with a message while the
                // old code stays, and cancel changes nothing.
                var screens = Run("menu", "tap Set patron code", code, "tap Set patron code", "short",
                    "tap Set patron code", "cancel", "tap Upload QR", $"3:E:{Listed["base_64"]}");

                Assert.Contains("(now: ;", screens[2]);
                Assert.Contains($"(now: {code};", screens[3]);
                Assert.Contains("The patron code should be 22 characters long.", screens[3]);
                Assert.Contains($"(now: {code};", screens[4]);
                Assert.Contains("Your pokemon couldn't be uploaded.\nError details: Refused", screens[5]);
                Assert.Equal(code, sent);
            }
            finally
            {
                GpssUrl = gpss;
            }
        }

        [Fact]
        public void DarkThemeAppliesAtOnceAndIsKept()
        {
            var folder = NewFolder();
            // Both runs use one folder, so the second starts with the setting the first saved.
            var first = RunIn(folder, "menu", "set Enable dark theme on");
            var second = RunIn(folder, "menu", "set Enable dark theme off");

            // Dark colors appear on the screen right after the switch is set, and the second run
            // opens dark with the switch on.
            Assert.Contains("(#FFF5F5F5)", first[1]);
            Assert.Contains("(#FF222222)", first[2]);
            Assert.Contains("(#FF222222)", second[0]);
            Assert.Contains("Enable dark theme [on]", second[1]);
            Assert.Contains("(#FFF5F5F5)", second[2]);
        }
    }
}
