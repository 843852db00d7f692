// Stand-in for PKHeX.Core.AutoMod: legalizing under the stand-in's rule sets the checksum right.
namespace PKHeX.Core.AutoMod
{
    public static class Legalizer
    {
        /// <summary>Returns a legalized copy; the original is left as it was.</summary>
        public static PKM Legalize(this PKM pk, GameVersion version) => pk.WithChecksumSet();
    }
}
