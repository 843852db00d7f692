/*
 * Tests the pokemon list and a pokemon's page end to end through PhoneRun. Record finds the
 * expected server data by generation and nickname among the records SidebarTests loads. Two tests
 * close a loop between a page action and a sidebar upload: a downloaded file and a shown QR code
 * must each upload back to the same code.
 */
using System;
using System.IO;
using System.Linq;

using Newtonsoft.Json.Linq;
using Xunit;

using static GPSSMobileNewGen.Tests.PhoneRun;

namespace GPSSMobileNewGen.Tests
{
    public class ViewTests
    {
        static JToken Record(string generation, string nickname) =>
            SidebarTests.Records.First(r => (string)r["generation"] == generation && (string)r["pokemon"]["nickname"] == nickname);

        [Fact]
        public void TappingAPokemonOpensItsPageAndBackReturnsToTheList()
        {
            // Opens Mareep and its menu, backs out twice to the list, opens and closes the list
            // menu, then taps Mareep again.
            var screens = Run("tap Mareep", "menu", "back", "back", "menu", "back", "tap Mareep");

            Assert.Contains("=== Mareep", screens[1]);
            Assert.Contains($"Mareep\nSpecies: Mareep\nLevel: 49\nOT: Red\nGeneration: 2\nLegal\nDownload code: {Record("2", "Mareep")["code"]}\nDownloads: ", screens[1]);
            Assert.Contains("=== Viewing pokemon", screens[2]);
            Assert.Contains("45 pokemon found", screens[4]);
            Assert.Contains("Search settings", screens[5]);
            Assert.Contains("=== Mareep", screens[7]);
        }

        [Fact]
        public void DownloadWritesTheFileThatUploadFileReadsBack()
        {
            var folder = NewFolder();
            var lgpe = Record("LGPE", "Sparky");
            var file = Path.Combine(folder, "Download", $"{lgpe["code"]}.pb7");
            // Allowing only generation 8 with the nickname query is expected to find the LGPE
            // record, saved under Download in the run folder and named by its code.
            var screens = RunIn(folder, "menu", "tap Search settings", "set Allowed generations 8 8", "set Search query Sparky",
                "tap Run search", "tap Sparky", "menu", "tap Download", "back", "back", "menu", "tap Upload file", file);

            Assert.Contains($"[notice] Pokemon saved to {file}", screens[8]);
            Assert.Equal(Convert.FromBase64String((string)lgpe["base_64"]), File.ReadAllBytes(file));
            Assert.Contains($"uploaded successfully!\nCode: {lgpe["code"]}", screens[12]);
        }

        [Fact]
        public void ShowQRCodeShowsTheTextThatUploadQRReads()
        {
            var mareep = Record("2", "Mareep");
            // The version is written as a number here, the way the page writes it.
            var text = $"2:41:{mareep["base_64"]}";
            var screens = Run("tap Mareep", "menu", "tap Show QR code", () => SidebarTests.AssertQRCodeShows(text),
                "back", "back", "menu", "tap Upload QR", text);

            Assert.Contains("=== Viewing QR code", screens[3]);
            Assert.Contains($"uploaded successfully!\nCode: {mareep["code"]}", screens[7]);
        }
    }
}
