/*
 * Tests LinkerTunMtu and LinkerTunPacketHooks on hand-built IPv4 packets. The checks cover MTU
 * resolution, MSS derivation, MSS clamping, fragmentation, ICMP fragmentation-needed replies, and
 * clamping through the hooks. The helpers rebuild one's complement checksums independently, so a
 * packet changed in place is only accepted if its IP header or its TCP or ICMP checksum still adds
 * up.
 */
using linker.tun.device;
using linker.tun.hook;
using System.Buffers.Binary;
using Xunit;

namespace linker.tests
{
    public class TunTests
    {
        // IPv4 packet from 10.0.0.1 to 10.0.0.2 with a 24 byte TCP header carrying an MSS option.
        private static byte[] Syn(ushort mss, byte tcpFlags = 0x02, ushort fragField = 0)
        {
            // The packet is a 20 byte IP header plus a 24 byte TCP header. Both checksums are left
            // zero.
            byte[] packet = new byte[44];
            // 0x45 means version 4 and a header length of 5 words, which is 20 bytes.
            packet[0] = 0x45;
            packet[3] = 44;
            // Bytes 6 and 7 hold the flags and fragment offset: 0x4000 sets DF and 0x2000 sets MF.
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(6), fragField);
            packet[8] = 64;
            packet[9] = 6;
            packet[12] = 10; packet[15] = 1;
            packet[16] = 10; packet[19] = 2;
            // Data offset 6 words makes the TCP header 24 bytes, which leaves room for one 4 byte
            // option.
            packet[32] = 0x60;
            packet[33] = tcpFlags;
            // Option kind 2 with length 4 is MSS, and its value goes into bytes 42 and 43.
            packet[40] = 2; packet[41] = 4;
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(42), mss);
            return packet;
        }

        private static ushort Mss(byte[] packet) => BinaryPrimitives.ReadUInt16BigEndian(packet.AsSpan(42));

        // A block whose checksum is right sums to 0xFFFF in one's complement.
        private static bool SumsToAllOnes(ReadOnlySpan<byte> data, uint sum = 0)
        {
            // Sums 16-bit big-endian words, padding an odd last byte with a zero low byte, then
            // folds the carries back into 16 bits.
            for (int i = 0; i + 1 < data.Length; i += 2) sum += BinaryPrimitives.ReadUInt16BigEndian(data.Slice(i));
            if (data.Length % 2 == 1) sum += (uint)data[^1] << 8;
            while (sum > 0xFFFF) sum = (sum & 0xFFFF) + (sum >> 16);
            return sum == 0xFFFF;
        }

        private static bool HeaderValid(byte[] packet) => SumsToAllOnes(packet.AsSpan(0, 20));

        private static bool TcpValid(byte[] packet)
        {
            // The TCP pseudo-header is the source and destination addresses (bytes 12 to 19), a
            // zero byte, protocol 6 and the TCP length. Here that length is 24, so it fits in one
            // byte.
            byte[] pseudo = [.. packet.AsSpan(12, 8), 0, 6, 0, (byte)(packet.Length - 20)];
            return SumsToAllOnes([.. pseudo, .. packet.AsSpan(20)]);
        }

        [Fact]
        public void MtuBudgetResolvesAndDerivesMss()
        {
            // Zero and LegacyDefault both resolve to 1400, while an explicit 1300 is kept.
            Assert.Equal(1400, LinkerTunMtu.Resolve(0));
            Assert.Equal(1400, LinkerTunMtu.Resolve(LinkerTunMtu.LegacyDefault));
            Assert.Equal(1300, LinkerTunMtu.Resolve(1300));
            // 1400 minus 40 bytes of IPv4 and TCP headers gives 1360. An override of 1200 is
            // taken, but 5 is ignored, and 1360 equals the derived value anyway.
            Assert.Equal(1360, LinkerTunMtu.MaxTcpMss(1400));
            Assert.Equal(1200, LinkerTunMtu.MaxTcpMss(1400, 1200));
            Assert.Equal(1360, LinkerTunMtu.MaxTcpMss(1400, 5));
            Assert.Equal(1360, LinkerTunMtu.MaxTcpMss(1400, 1360));
        }

        [Fact]
        public void ClampMssLowersSynMssAndLeavesOtherPacketsUntouched()
        {
            byte[] syn = Syn(1460);
            // The clamp rewrites the MSS in place and must leave a TCP checksum that still
            // verifies.
            Assert.True(LinkerTunMtu.ClampMss(syn, 1360));
            Assert.Equal(1360, Mss(syn));
            Assert.True(TcpValid(syn));

            // An ACK without SYN, a packet with MF set, and an MSS already below the limit must
            // each return false and stay byte for byte unchanged.
            foreach (byte[] packet in new[] { Syn(1460, tcpFlags: 0x10), Syn(1460, fragField: 0x2000), Syn(1200) })
            {
                byte[] before = (byte[])packet.Clone();
                Assert.False(LinkerTunMtu.ClampMss(packet, 1360));
                Assert.Equal(before, packet);
            }
        }

        [Fact]
        public void TryFragmentSplitsOnEightByteOffsetsUnlessDfOrFits()
        {
            byte[] packet = new byte[3000];
            packet[0] = 0x45;
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), 3000);
            packet[9] = 17;
            for (int i = 20; i < packet.Length; i++) packet[i] = (byte)i;

            Assert.True(LinkerTunMtu.TryFragment(packet, 1400, out byte[][] fragments));
            // Each fragment carries 1376 payload bytes, the largest multiple of 8 within 1400 -
            // 20. 2980 - 2 × 1376 leaves 228, so the last fragment is 248 bytes.
            Assert.Equal(new[] { 1396, 1396, 248 }, fragments.Select(f => f.Length));
            // Offsets are in 8 byte units: 1376 / 8 = 172 and 2752 / 8 = 344. MF is set on every
            // fragment except the last.
            Assert.Equal(new[] { 0x2000 | 0, 0x2000 | 172, 344 }, fragments.Select(f => (int)BinaryPrimitives.ReadUInt16BigEndian(f.AsSpan(6))));
            Assert.All(fragments, f => Assert.True(HeaderValid(f)));
            // The fragment payloads, concatenated in order, must reproduce the original payload.
            Assert.Equal(packet.Skip(20), fragments.SelectMany(f => f.Skip(20)));

            packet[6] = 0x40; // DF
            Assert.False(LinkerTunMtu.TryFragment(packet, 1400, out _));
            // DF blocks fragmentation, and a 44 byte packet already fits within 1400.
            Assert.False(LinkerTunMtu.TryFragment(Syn(1460), 1400, out _));
        }

        [Fact]
        public void BuildFragmentationNeededAnswersDfPacketsButNotIcmpErrors()
        {
            byte[] icmp = LinkerTunMtu.BuildFragmentationNeeded(Syn(1460, fragField: 0x4000), 1400);
            // The reply is 56 bytes: a 20 byte IP header, 8 bytes of ICMP, and the offending
            // packet's 20 byte header plus its first 8 payload bytes.
            Assert.Equal(56, icmp.Length);
            Assert.Equal((3, 4, 1400), (icmp[20], icmp[21], BinaryPrimitives.ReadUInt16BigEndian(icmp.AsSpan(26))));
            // Source and destination are swapped so the reply goes back to the sender.
            Assert.Equal(new byte[] { 10, 0, 0, 2, 10, 0, 0, 1 }, icmp.AsSpan(12, 8).ToArray());
            Assert.True(HeaderValid(icmp));
            Assert.True(SumsToAllOnes(icmp.AsSpan(20)));

            // An ICMP type 3 packet is itself an error, and no fragmentation-needed reply may be
            // built for it.
            byte[] icmpError = Syn(0);
            icmpError[9] = 1;
            icmpError[20] = 3;
            Assert.Null(LinkerTunMtu.BuildFragmentationNeeded(icmpError, 1400));
        }

        [Fact]
        public async Task PacketHooksClampMssOnReadAndWrite()
        {
            LinkerTunPacketHooks hooks = new LinkerTunPacketHooks();
            // With mssFix 0, the hooks use the limit derived from MTU 1400, which is 1360.
            hooks.Setup(1400, 0);
            byte[] read = Syn(1460);
            hooks.Read(read);
            Assert.Equal(1360, Mss(read));
            Assert.True(TcpValid(read));

            // Calling Setup again replaces the earlier limit. Here 1200 lies below the 1380 that
            // MTU 1420 would give, so the write path clamps to 1200.
            hooks.Setup(1420, 1200);
            byte[] written = Syn(1460);
            await hooks.WriteAsync(written, 0, "peer");
            Assert.Equal(1200, Mss(written));
        }
    }
}
