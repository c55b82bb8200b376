using System.Buffers.Binary;

namespace linker.libs
{
    public static class ChecksumHelper
    {
        /// <summary>
        /// Recomputes the checksums of an IPv4 packet in place; lengths come from its header.
        /// clearChecksum: the IPv4 header changed, so its checksum is cleared and recomputed.
        /// finalize: the payload changed, so the TCP (with pseudo-header) or ICMP checksum is
        /// cleared and recomputed over the whole payload.
        /// </summary>
        public static void Checksum(Span<byte> packet, bool clearChecksum, bool finalize)
        {
            int ipHeader = (packet[0] & 0x0F) * 4;
            if (clearChecksum)
            {
                BinaryPrimitives.WriteUInt16BigEndian(packet.Slice(10), 0);
                BinaryPrimitives.WriteUInt16BigEndian(packet.Slice(10), Fold(Sum(packet.Slice(0, ipHeader), 0)));
            }
            if (finalize == false) return;

            Span<byte> payload = packet.Slice(ipHeader, BinaryPrimitives.ReadUInt16BigEndian(packet.Slice(2)) - ipHeader);
            int field;
            uint sum = 0;
            if (packet[9] == 1) field = 2;
            else if (packet[9] == 6)
            {
                field = 16;
                sum = Sum(packet.Slice(12, 8), (uint)(6 + payload.Length)); // pseudo-header
            }
            else return;

            BinaryPrimitives.WriteUInt16BigEndian(payload.Slice(field), 0);
            BinaryPrimitives.WriteUInt16BigEndian(payload.Slice(field), Fold(Sum(payload, sum)));
        }

        private static uint Sum(ReadOnlySpan<byte> data, uint sum)
        {
            for (int i = 0; i + 1 < data.Length; i += 2) sum += BinaryPrimitives.ReadUInt16BigEndian(data.Slice(i));
            if ((data.Length & 1) != 0) sum += (uint)data[^1] << 8;
            return sum;
        }

        private static ushort Fold(uint sum)
        {
            while (sum > 0xFFFF) sum = (sum & 0xFFFF) + (sum >> 16);
            return (ushort)~sum;
        }
    }
}
