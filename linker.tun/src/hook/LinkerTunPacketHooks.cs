using linker.tun.device;

namespace linker.tun.hook
{
    /// <summary>
    /// Creates the packet hooks and passes each packet read from the tun device through their Read
    /// in ReadLevel order, and each packet about to be written to it through their WriteAsync in
    /// WriteLevel order. The caller hands it the packets.
    /// </summary>
    public sealed class LinkerTunPacketHooks
    {
        private readonly LinkerTunPacketHookMssClamp mssClamp = new LinkerTunPacketHookMssClamp();
        private readonly ILinkerTunPacketHook[] readHooks;
        private readonly ILinkerTunPacketHook[] writeHooks;

        public LinkerTunPacketHooks()
        {
            ILinkerTunPacketHook[] hooks = [mssClamp];
            readHooks = hooks.OrderBy(c => c.ReadLevel).ToArray();
            writeHooks = hooks.OrderBy(c => c.WriteLevel).ToArray();
        }

        public void Setup(int mtu, int mssFix)
        {
            mssClamp.Setup(LinkerTunMtu.Resolve(mtu), mssFix);
        }

        public (LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags) Read(ReadOnlyMemory<byte> packet)
        {
            (LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags) result = default;
            foreach (ILinkerTunPacketHook hook in readHooks)
            {
                var (incomingFlags, outgoingFlags) = hook.Read(packet);
                result = (result.incomingFlags | incomingFlags, result.outgoingFlags | outgoingFlags);
            }
            return result;
        }

        public async ValueTask<(LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags)> WriteAsync(ReadOnlyMemory<byte> packet, uint originDstIp, string srcId)
        {
            (LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags) result = default;
            foreach (ILinkerTunPacketHook hook in writeHooks)
            {
                var (incomingFlags, outgoingFlags) = await hook.WriteAsync(packet, originDstIp, srcId).ConfigureAwait(false);
                result = (result.incomingFlags | incomingFlags, result.outgoingFlags | outgoingFlags);
            }
            return result;
        }
    }
}
