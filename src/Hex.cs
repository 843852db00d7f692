/*
 * Converts between PKHeX Pokémon objects and the generation labels "1" to "8" plus "LGPE", maps
 * each format to a representative game, and rebuilds a Pokémon from colon-separated QR text.
 */
using System;

using PKHeX.Core;

namespace GPSSMobileNewGen
{
    public class Hex
    {
        private static bool initalized = false;
        /// <summary>
        /// Unknown generation labels give null, which PKMFromQR treats as a failed decode.
        /// </summary>
        public static PKM GetPKMwithGen(string generation, byte[] data)
        {
            return generation switch
            {
                "1" => new PK1(data, jp: false),
                "2" => new PK2(data, jp: false),
                "3" => new PK3(data),
                "4" => new PK4(data),
                "5" => new PK5(data),
                "6" => new PK6(data),
                "7" => new PK7(data),
                "LGPE" => new PB7(data),
                "8" => new PK8(data),
                _ => null,
            };
        }

        public static GameVersion GetGameVersion(PKM pkm) =>
            pkm switch
            {
                PK1 _ => GameVersion.YW,
                PK2 _ => GameVersion.C,
                PK3 _ => GameVersion.E,
                PK4 _ => GameVersion.HG,
                PK5 _ => GameVersion.B2,
                PK6 _ => GameVersion.OR,
                PK7 _ => GameVersion.UM,
                PB7 _ => GameVersion.GE,
                PK8 _ => GameVersion.SW,
                _ => GameVersion.Any,
            };

        /// <summary>
        /// Takes the last character of the runtime type name, so PK8 yields "8"; PB7 is
        /// special-cased because its final 7 would clash with PK7.
        /// </summary>
        public static string GetGenOfPKM(PKM pk) =>
            pk.GetType() == typeof(PB7) ? "LGPE" : pk.GetType().ToString()[pk.GetType().ToString().Length - 1].ToString();

        /// <summary>
        /// Expects "generation:game:base64data"; a game name that fails case-insensitive parsing, a
        /// missing field, bad base64 or an unknown generation all return null.
        /// </summary>
        public static Tuple<PKM, GameVersion, string> PKMFromQR(string qr)
        {
            var qrsp = qr.Split(':');

            try
            {
                if (Enum.TryParse(value: qrsp[1], ignoreCase: true, out GameVersion parsedgame))
                {
                    var pkm = GetPKMwithGen(qrsp[0], System.Convert.FromBase64String(qrsp[2]));
                    if (pkm != null)
                    {
                        return new Tuple<PKM, GameVersion, string>(pkm, parsedgame, qrsp[0]);
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }
    }
}
