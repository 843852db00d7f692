using System;

using PKHeX.Core;
using PKHeX.Core.AutoMod;

namespace GPSSMobileNewGen
{
    /// <summary>
    /// Checks a pokemon and, when it is not legal, legalizes it for a game.
    /// </summary>
    public class Legality
    {
        PKM pokemon;
        PKM legalPokemon;
        GameVersion version;

        /// <summary>
        /// Exactly "Legal!" when the last check found the pokemon legal.
        /// </summary>
        public string Report;
        public bool OkayToRun;
        public bool Ran;
        public bool Successful;

        /// <summary>
        /// The version is a game's name or number, as GameVersion parses it.
        /// </summary>
        public void AutoLegality(PKM pk, string version)
        {
            pokemon = pk;
            Enum.TryParse(version, ignoreCase: true, out this.version);
            var analysis = new LegalityAnalysis(pk);
            Report = analysis.Report();
            OkayToRun = !analysis.Valid;
        }

        public void LegalizePokemon()
        {
            legalPokemon = pokemon.Legalize(version);
            Ran = true;
            var analysis = new LegalityAnalysis(legalPokemon);
            Successful = analysis.Valid;
            Report = analysis.Report();
        }

        public PKM GetLegalPK() => legalPokemon;
    }
}
