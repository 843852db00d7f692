// Stand-in for PKHeX.Core's PKMConverter: tells the format of a pokemon from its length.
using System;
using System.Linq;

namespace PKHeX.Core
{
    public static class PKMConverter
    {
        // Box and party length of each format; where lengths are shared, the generation nearest to
        // the preferred one wins, and the first listed of equals.
        private static readonly (int generation, int box, int party, Func<byte[], PKM> create)[] Formats =
        {
            (1, 33, 44, data => new PK1(data, jp: false)),
            (2, 32, 48, data => new PK2(data, jp: false)),
            (3, 80, 100, data => new PK3(data)),
            (4, 136, 236, data => new PK4(data)),
            (5, 136, 220, data => new PK5(data)),
            (7, 260, 260, data => new PB7(data)),
            (7, 232, 260, data => new PK7(data)),
            (6, 232, 260, data => new PK6(data)),
            (8, 328, 344, data => new PK8(data)),
        };

        /// <summary>Returns null when no format has this length.</summary>
        public static PKM GetPKMfromBytes(byte[] data, int prefer = 7) =>
            Formats.Where(f => data.Length == f.box || data.Length == f.party)
                   .OrderBy(f => Math.Abs(f.generation - prefer))
                   .Select(f => f.create(data))
                   .FirstOrDefault();
    }
}
