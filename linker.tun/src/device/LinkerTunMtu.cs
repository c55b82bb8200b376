using System.Buffers.Binary;

namespace linker.tun.device
{
    public static class LinkerTunMtu
    {
        // Default budget for the end-to-end path MTU of the virtual network. 1400
        // stays below typical PPPoE paths. The former default 1420 (LegacyDefault)
        // counts as not configured and resolves to Default as well.
        public const int Default = 1400;
        public const int LegacyDefault = 1420;
        private const int Ipv4TcpHeaders = 40; // 20 byte IPv4 header + 20 byte TCP header

        public static bool IsConfigured(int mtu)
        {
            return mtu > 0 && mtu != LegacyDefault;
        }

        // Layer MTU (IP packet size) to budget for every tunnel payload.
        public static int Resolve(int mtu)
        {
            return IsConfigured(mtu) ? mtu : Default;
        }

        // Largest IPv4 TCP MSS usable on a tunnel with the given MTU. An explicit
        // MssFix override (8..derived value) wins over the derived value.
        public static int MaxTcpMss(int mtu, int mssFix = 0)
        {
            // For example, MTU 1400 gives MSS 1360, and an mtu of 0 or below falls back to
            // Default.
            int maxMss = (mtu > 0 ? mtu : Default) - Ipv4TcpHeaders;
            return mssFix > 7 && mssFix < maxMss ? mssFix : maxMss;
        }

        // Limit an inner TCP packet's MSS option in place to the tunnel maximum so
        // clients behind the tunnel never send segments exceeding the path MTU.
        // Only SYN/SYN-ACK segments are touched and the checksum is recomputed
        // only when the option is rewritten.
        public static bool ClampMss(Span<byte> packet, int maxMss)
        {
            if (maxMss <= 0 || maxMss > ushort.MaxValue) return false;
            if (packet.Length < 20 || packet[0] >> 4 != 4 || packet[9] != 6) return false; // not IPv4/TCP

            int ipHeader = (packet[0] & 0x0F) * 4;
            int total = BinaryPrimitives.ReadUInt16BigEndian(packet.Slice(2, 2));
            if (ipHeader < 20 || total > packet.Length || total < ipHeader + 20) return false; // truncated

            // never clamp fragments
            if ((BinaryPrimitives.ReadUInt16BigEndian(packet.Slice(6, 2)) & 0x3FFF) != 0) return false;

            Span<byte> tcp = packet.Slice(ipHeader, total - ipHeader);
            if ((tcp[13] & 0x02) == 0) return false; // not SYN

            int tcpHeader = (tcp[12] >> 4) * 4;
            // A 20 byte header has no options, so there is nothing to clamp.
            if (tcpHeader <= 20 || tcpHeader > tcp.Length) return false;

            int pos = 20;
            while (pos < tcpHeader)
            {
                byte kind = tcp[pos];
                if (kind == 0) break; // end of options
                if (kind == 1) { pos++; continue; } // NOP

                // A kind byte with no room for its length byte ends the scan.
                if (pos + 1 >= tcpHeader) break;
                int len = tcp[pos + 1];
                // A length below 2 would loop forever or walk backwards, so malformed options stop
                // the scan.
                if (len < 2 || pos + len > tcpHeader) break;

                if (kind == 2 && len == 4)
                {
                    Span<byte> mssField = tcp.Slice(pos + 2, 2);
                    // Only lowering is done; an MSS already at or below the limit leaves the
                    // packet and checksum untouched.
                    if (BinaryPrimitives.ReadUInt16BigEndian(mssField) <= maxMss) return false;

                    BinaryPrimitives.WriteUInt16BigEndian(mssField, (ushort)maxMss);
                    linker.libs.ChecksumHelper.Checksum(packet, clearChecksum: false, finalize: true); // full recompute
                    return true;
                }

                pos += len;
            }

            return false;
        }

        // Split an inner IPv4 packet into fragments whose total size (20 byte IP header
        // plus payload) is at most maxSize, for senders not setting the DF bit. Returns
        // false when the packet fits, has DF set or carries options, i.e. cannot be
        // fragmented here.
        public static bool TryFragment(ReadOnlySpan<byte> packet, int maxSize, out byte[][] fragments)
        {
            fragments = null;
            if (packet.Length < 20 || packet[0] >> 4 != 4) return false;

            int ipHeader = (packet[0] & 0x0F) * 4;
            int total = BinaryPrimitives.ReadUInt16BigEndian(packet.Slice(2, 2));
            if (ipHeader != 20 || total != packet.Length || total <= maxSize) return false; // options not copied / fits unchanged

            ushort fragField = BinaryPrimitives.ReadUInt16BigEndian(packet.Slice(6, 2));
            if ((fragField & 0x4000) != 0) return false; // DF set, must not be fragmented

            // Fragment offsets count 8 byte units, so every fragment but the last carries a
            // multiple of 8. With maxSize 1400 this gives (1400-20)&~7 = 1376 bytes per fragment.
            int payload = (maxSize - ipHeader) & ~7;
            if (payload <= 0) return false;

            // Refragmenting a fragment keeps its original offset as the base, so the pieces still
            // line up inside the original datagram.
            int baseFragOffset = fragField & 0x1FFF;
            bool sourceHasMoreFragments = (fragField & 0x2000) != 0;
            ReadOnlySpan<byte> data = packet.Slice(ipHeader);

            // Ceiling division. A 3000 byte packet has 2980 data bytes, which make 3 fragments of
            // 1376, 1376 and 228 bytes at payload 1376.
            fragments = new byte[(data.Length + payload - 1) / payload][];
            for (int index = 0; index < fragments.Length; index++)
            {
                int offset = index * payload;
                int size = Math.Min(payload, data.Length - offset);

                byte[] fragment = new byte[ipHeader + size];
                packet.Slice(0, ipHeader).CopyTo(fragment);
                data.Slice(offset, size).CopyTo(fragment.AsSpan(ipHeader));

                BinaryPrimitives.WriteUInt16BigEndian(fragment.AsSpan(2), (ushort)fragment.Length);
                // MF stays set on the last piece when the source packet was itself a non-final
                // fragment.
                bool moreFragments = index < fragments.Length - 1 || sourceHasMoreFragments;
                BinaryPrimitives.WriteUInt16BigEndian(fragment.AsSpan(6), (ushort)((moreFragments ? 0x2000 : 0) | (baseFragOffset + offset / 8)));
                // Each fragment's header checksum is recomputed because its length and fragment
                // fields changed.
                linker.libs.ChecksumHelper.Checksum(fragment, clearChecksum: true, finalize: false);

                fragments[index] = fragment;
            }
            return true;
        }

        // ICMP destination unreachable / fragmentation needed (type 3, code 4) limited
        // to the given MTU so PMTUD can complete for DF traffic. Null when the offending
        // packet shouldn't be reported (malformed or ICMP error).
        public static byte[] BuildFragmentationNeeded(ReadOnlySpan<byte> packet, int mtu)
        {
            if (mtu <= 0 || mtu > ushort.MaxValue || packet.Length < 20 || packet[0] >> 4 != 4) return null;

            int ipHeader = (packet[0] & 0x0F) * 4;
            if (ipHeader < 20 || ipHeader > packet.Length) return null;
            // ICMP types 3, 4, 5, 11 and 12 are errors, and an error must not be answered with
            // another error.
            if (packet[9] == 1 && packet.Length > ipHeader // never answer ICMP errors
                && packet[ipHeader] is 3 or 4 or 5 or 11 or 12) return null;

            // Quotes the original header plus up to 8 payload bytes. With a 20 byte header this
            // makes an ICMP packet of 28+28 = 56 bytes.
            int quoteLength = Math.Min(packet.Length, ipHeader + 8);
            byte[] icmp = new byte[28 + quoteLength];

            // new IPv4 header
            icmp[0] = 0x45;
            BinaryPrimitives.WriteUInt16BigEndian(icmp.AsSpan(2), (ushort)icmp.Length);
            // TTL 64.
            icmp[8] = 64;
            icmp[9] = 1;
            // The ICMP packet appears to come from the host the sender was trying to reach.
            packet.Slice(16, 4).CopyTo(icmp.AsSpan(12)); // ICMP source = original destination
            packet.Slice(12, 4).CopyTo(icmp.AsSpan(16)); // ICMP destination = original source
            icmp[20] = 3; // destination unreachable
            icmp[21] = 4; // fragmentation needed / DF set
            BinaryPrimitives.WriteUInt16BigEndian(icmp.AsSpan(26), (ushort)mtu); // next-hop MTU

            // original IP header + at most the first 8 payload bytes
            packet.Slice(0, quoteLength).CopyTo(icmp.AsSpan(28));

            linker.libs.ChecksumHelper.Checksum(icmp, clearChecksum: true, finalize: true);
            return icmp;
        }
    }
}
