// Stand-in for PKHeX.Core's pokemon formats (PKHeX.Core is not served): the bytes of one pokemon,
// taken as stored decrypted (as .pk files are), with the box size and checksum range of each format.
using System;
using System.Linq;

namespace PKHeX.Core
{
    public abstract class PKM
    {
        public byte[] Data { get; private set; }
        private readonly int sizeStored, checksumStart, checksumEnd, checksumOffset;

        /// <summary>
        /// The checksum covers Data[checksumStart..checksumEnd) and is stored at checksumOffset;
        /// an empty range means the format has none.
        /// </summary>
        protected PKM(byte[] data, int sizeStored, int checksumStart = 0, int checksumEnd = 0, int checksumOffset = 0)
        {
            if (data.Length < sizeStored)
                throw new ArgumentException($"{GetType().Name} needs at least {sizeStored} bytes.");
            Data = data;
            this.sizeStored = sizeStored;
            this.checksumStart = checksumStart;
            this.checksumEnd = checksumEnd;
            this.checksumOffset = checksumOffset;
        }

        public byte[] DecryptedBoxData => Data.Take(sizeStored).ToArray();

        internal bool ChecksumValid => checksumEnd == 0 || CalculateChecksum() == ReadUInt16(checksumOffset);

        /// <summary>
        /// Returns a copy with the checksum written and leaves this pokemon unchanged, where
        /// PKHeX's RefreshChecksum rewrites the pokemon in place.
        /// </summary>
        internal PKM WithChecksumSet()
        {
            var copy = (PKM)MemberwiseClone();
            copy.Data = (byte[])Data.Clone();
            if (checksumEnd != 0)
            {
                var sum = copy.CalculateChecksum();
                copy.Data[checksumOffset] = (byte)sum;
                copy.Data[checksumOffset + 1] = (byte)(sum >> 8);
            }
            return copy;
        }

        private ushort CalculateChecksum()
        {
            ushort sum = 0;
            for (int i = checksumStart; i < checksumEnd; i += 2)
                sum += ReadUInt16(i);
            return sum;
        }

        private ushort ReadUInt16(int offset) => (ushort)(Data[offset] | Data[offset + 1] << 8);
    }

    public class PK1 : PKM { public PK1(byte[] data, bool jp) : base(data, 33) { } }
    public class PK2 : PKM { public PK2(byte[] data, bool jp) : base(data, 32) { } }
    public class PK3 : PKM { public PK3(byte[] data) : base(data, 80, 0x20, 0x50, 0x1C) { } }
    public class PK4 : PKM { public PK4(byte[] data) : base(data, 136, 0x08, 0x88, 0x06) { } }
    public class PK5 : PKM { public PK5(byte[] data) : base(data, 136, 0x08, 0x88, 0x06) { } }
    public class PK6 : PKM { public PK6(byte[] data) : base(data, 232, 0x08, 0xE8, 0x06) { } }
    public class PK7 : PKM { public PK7(byte[] data) : base(data, 232, 0x08, 0xE8, 0x06) { } }
    public class PB7 : PKM { public PB7(byte[] data) : base(data, 260, 0x08, 0xE8, 0x06) { } }
    public class PK8 : PKM { public PK8(byte[] data) : base(data, 328, 0x08, 0x148, 0x06) { } }
}
