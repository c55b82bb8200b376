namespace linker.tun.hook
{
    /// <summary>
    /// A step that every packet read from the tun device (Read) and every packet about to be
    /// written to it (WriteAsync) passes through, ordered by ReadLevel and WriteLevel.
    /// </summary>
    public interface ILinkerTunPacketHook
    {
        string Name { get; }
        LinkerTunPacketHookLevel ReadLevel { get; }
        LinkerTunPacketHookLevel WriteLevel { get; }

        (LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags) Read(ReadOnlyMemory<byte> packet);
        ValueTask<(LinkerTunPacketHookFlags incomingFlags, LinkerTunPacketHookFlags outgoingFlags)> WriteAsync(ReadOnlyMemory<byte> packet, uint originDstIp, string srcId);
    }

    public enum LinkerTunPacketHookLevel
    {
        Low9
    }

    [Flags]
    public enum LinkerTunPacketHookFlags
    {
        None = 0
    }
}
