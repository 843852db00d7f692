/*
 * Tests the rules the pages build on: parsing QR text into a pokemon, mapping generation keys to
 * pokemon types and back, auto legality, and copying search settings. Gen7Pokemon supplies test
 * data, and SidebarTests reuses it for uploads.
 */
using System;
using System.Linq;

using PKHeX.Core;
using PKHeX.Core.AutoMod;
using Xunit;

using GPSSMobileNewGen;
using GPSSMobileNewGen.GPSS;
using GPSSMobileNewGen.Types;

namespace GPSSMobileNewGen.Tests
{
    public class RulesTests
    {
        /// <summary>232 bytes of a gen 7 pokemon; its stored checksum is wrong unless legal.</summary>
        internal static byte[] Gen7Pokemon(bool legal)
        {
            // Byte i holds (i * 7) mod 256, so byte 40 is 280 - 256 = 24, and every call gives the
            // same bytes.
            var data = Enumerable.Range(0, 232).Select(i => (byte)(i * 7)).ToArray();
            // The legal case legalizes the pattern as a PK7 for UM and returns the result's bytes.
            return legal ? new PK7(data).Legalize(GameVersion.UM).DecryptedBoxData : data;
        }

        [Fact]
        public void PKMFromQRReadsGenVersionAndData()
        {
            var data = Gen7Pokemon(legal: true);
            // QR text is generation, version and base64 data joined by colons; the version 33
            // given as a number must parse to UM.
            var parsed = Hex.PKMFromQR($"7:33:{Convert.ToBase64String(data)}");

            Assert.IsType<PK7>(parsed.Item1);
            Assert.Equal(GameVersion.UM, parsed.Item2);
            Assert.Equal("7", parsed.Item3);
            Assert.Equal(data, parsed.Item1.DecryptedBoxData);
            // Version names are matched regardless of case.
            Assert.Equal(GameVersion.UM, Hex.PKMFromQR($"7:um:{Convert.ToBase64String(data)}").Item2);
        }

        /// <summary>
        /// In order: no data part, data that isn't base64, an unknown version, a generation with no
        /// pokemon type, data far shorter than a gen 7 pokemon, and empty text.
        /// </summary>
        [Theory]
        [InlineData("7:UM")]
        [InlineData("7:UM:not base64!")]
        [InlineData("7:Nope:AAAA")]
        [InlineData("9:UM:AAAA")]
        [InlineData("7:UM:AAAA")]
        [InlineData("")]
        public void PKMFromQRGivesNullForBadText(string text)
        {
            Assert.Null(Hex.PKMFromQR(text));
        }

        [Fact]
        public void GetGenOfPKMGivesBackTheKeysOfGetPKMwithGen()
        {
            // Each type made for a key must map back to that same key.
            foreach (var generation in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "LGPE" })
                Assert.Equal(generation, Hex.GetGenOfPKM(Hex.GetPKMwithGen(generation, new byte[344])));
        }

        [Fact]
        public void LegalityLeavesALegalPokemonAlone()
        {
            var legality = new Legality();
            legality.AutoLegality(new PK7(Gen7Pokemon(legal: true)), "UM");

            // A pokemon that is already legal isn't queued for legalizing.
            Assert.False(legality.OkayToRun);
            Assert.False(legality.Ran);
            Assert.Equal("Legal!", legality.Report);
        }

        [Fact]
        public void LegalityLegalizesAPokemonThatIsNotLegal()
        {
            var pokemon = new PK7(Gen7Pokemon(legal: false));
            var legality = new Legality();
            legality.AutoLegality(pokemon, "UM");
            Assert.True(legality.OkayToRun);
            Assert.NotEqual("Legal!", legality.Report);

            legality.LegalizePokemon();

            Assert.True(legality.Ran && legality.Successful);
            Assert.Equal("Legal!", legality.Report);
            Assert.True(new LegalityAnalysis(legality.GetLegalPK()).Valid);
            // The original object stays invalid; the legal result comes only from GetLegalPK.
            Assert.False(new LegalityAnalysis(pokemon).Valid);
        }

        [Fact]
        public void CloneSearchMakesAnIndependentCopy()
        {
            var original = new SearchArgs();
            var copy = original.CloneSearch();
            copy.direction = SortDirection.Ascending;
            copy.method = SortMethod.Legal;
            copy.minGen = 3;
            copy.searchQuery = "pika";
            copy.includeLGPE = false;

            // Every field was changed on the copy, so the original keeping its defaults shows the
            // two share no state.
            Assert.Equal(SortDirection.Descending, original.direction);
            Assert.Equal(SortMethod.Latest, original.method);
            Assert.Equal(1, original.minGen);
            Assert.Equal("", original.searchQuery);
            Assert.True(original.includeLGPE);
        }
    }
}
