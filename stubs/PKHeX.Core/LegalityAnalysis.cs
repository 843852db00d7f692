// Stand-in for PKHeX.Core's legality engine, which would outgrow all its callers: its one rule is
// the stored checksum (gen 1 and 2 have none and pass).
namespace PKHeX.Core
{
    public class LegalityAnalysis
    {
        public bool Valid { get; }

        public LegalityAnalysis(PKM pk) => Valid = pk.ChecksumValid;

        public string Report() => Valid ? "Legal!" : "Invalid: the stored checksum does not match the data.";
    }
}
