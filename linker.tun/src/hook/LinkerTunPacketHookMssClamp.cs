/*
 * Caps the MSS option of IPv4 TCP SYN and SYN-ACK packets in both directions to a limit computed
 * from MTU and MssFix. Setup stores the limit; Read and WriteAsync each read it and rewrite the
 * packet's own buffer in place, returning no flags either way.
 */
using linker.tun.device;
using System.Runtime.InteropServices;

namespace linker.tun.hook
{
    internal sealed class LinkerTunPacketHookMssClamp : ILinkerTunPacketHook
    {
        public string Name => "MssClamp";
        public LinkerTunPacketHookLevel ReadLevel => LinkerTunPacketHookLevel.Low9;
        public LinkerTunPacketHookLevel WriteLevel => LinkerTunPacketHookLevel.Low9;
        public int MaxMss => maxMss;

        // Set from Mtu/MssFix in Setup; volatile because Setup may run while packets are processed.
        private int maxMss = LinkerTunMtu.MaxTcpMss(LinkerTunMtu.Default);

        /// <summary>
        /// E.g. mtu 1400 with mssFix 0 gives 1360; mssFix 1300 gives 1300; mtu 0 falls back to
        /// 1400, giving 1360.
        /// </summary>
        public void Setup(int mtu, int mssFix)
        {
            System.Threading.Volatile.Write(ref maxMss, LinkerTunMtu.MaxTcpMss(mtu, mssFix));
        }

        public (LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags) Read(ReadOnlyMemory<byte> packet)
        {
            // AsMemory drops the read-only view so the clamp writes into the caller's buffer.
            LinkerTunMtu.ClampMss(MemoryMarshal.AsMemory(packet).Span, System.Threading.Volatile.Read(in maxMss));
            return (LinkerTunPacketHookFlags.None, LinkerTunPacketHookFlags.None);
        }

        public ValueTask<(LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags)> WriteAsync(ReadOnlyMemory<byte> packet, uint originDstIp, string srcId)
        {
            LinkerTunMtu.ClampMss(MemoryMarshal.AsMemory(packet).Span, System.Threading.Volatile.Read(in maxMss));
            return ValueTask.FromResult((LinkerTunPacketHookFlags.None, LinkerTunPacketHookFlags.None));
        }
    }
}
