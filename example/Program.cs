/*
 * Round-trips one instance of each of three versioned records through MemoryPack, using formatters
 * registered up front, and prints what comes back. It then runs hand-built IPv4 packets through
 * LinkerTunMtu: an MSS clamp on a SYN, fragmentation of a 3000 byte UDP datagram and an ICMP
 * fragmentation-needed reply. Last, a fresh SYN goes through LinkerTunPacketHooks.
 */
using linker.messenger.serializer.memorypack;
using linker.messenger.sync;
using linker.messenger.updater;
using linker.tun.device;
using linker.tun.hook;
using MemoryPack;

// The formatters are registered before the first Serialize call below.
MemoryPackFormatterProvider.Register(new Updater184InfoFormatter());
MemoryPackFormatterProvider.Register(new Updater186InfoFormatter());
MemoryPackFormatterProvider.Register(new Sync184InfoFormatter());

Updater184Info updater184 = MemoryPackSerializer.Deserialize<Updater184Info>(MemoryPackSerializer.Serialize(
    new Updater184Info { MachineId = "m1", Version = "1.8.4", Status = UpdaterStatus.Downloading, Length = 5000, Current = 1200, ServerVersion = "1.8.6" }));
Console.WriteLine($"Updater184Info: {updater184.MachineId} {updater184.Version} {updater184.Status} {updater184.Current}/{updater184.Length} server {updater184.ServerVersion}");
Updater186Info updater186 = MemoryPackSerializer.Deserialize<Updater186Info>(MemoryPackSerializer.Serialize(
    new Updater186Info { MachineId = "m2", Version = "1.8.6", Status = UpdaterStatus.Extracted, ServerVersion = "1.8.6", Sync2Server = true }));
Console.WriteLine($"Updater186Info: {updater186.MachineId} {updater186.Version} {updater186.Status} sync2server {updater186.Sync2Server}");
Sync184Info sync = MemoryPackSerializer.Deserialize<Sync184Info>(MemoryPackSerializer.Serialize(new Sync184Info { Ids = ["a", "b"] }));
Console.WriteLine($"Sync184Info: ids {string.Join(",", sync.Ids)}");

// An IPv4 TCP SYN with DF set, from 10.0.0.1 to 10.0.0.2, carrying MSS 1460.
byte[] Syn() => [0x45, 0, 0, 44, 0, 0, 0x40, 0, 64, 6, 0, 0, 10, 0, 0, 1, 10, 0, 0, 2,
    0, 80, 0, 80, 0, 0, 0, 0, 0, 0, 0, 0, 0x60, 0x02, 0xFF, 0xFF, 0, 0, 0, 0, 2, 4, 0x05, 0xB4];
// The TCP header is 24 bytes (data offset 0x60), so the MSS option starts at byte 40 and its value
// is in bytes 42 and 43, which the print reads back.
byte[] syn = Syn();
Console.WriteLine($"ClampMss to {LinkerTunMtu.MaxTcpMss(1400)}: {LinkerTunMtu.ClampMss(syn, LinkerTunMtu.MaxTcpMss(1400))}, MSS now {syn[42] << 8 | syn[43]}");

byte[] large = new byte[3000];
// This is version 4 with a 20 byte header, total length 3000, UDP, and DF clear. At 1400 it is
// expected to split into 1376 + 1376 + 228 payload bytes, printed as 1396, 1396 and 248.
large[0] = 0x45; large[2] = 3000 >> 8; large[3] = 3000 & 0xFF; large[9] = 17;
LinkerTunMtu.TryFragment(large, 1400, out byte[][] fragments);
Console.WriteLine($"TryFragment 3000 bytes at 1400: {string.Join(", ", fragments.Select(f => f.Length))} bytes");

// The reply carries the ICMP type and code at bytes 20 and 21 and the next-hop MTU at bytes 26 and
// 27.
byte[] icmp = LinkerTunMtu.BuildFragmentationNeeded(Syn(), 1400);
Console.WriteLine($"BuildFragmentationNeeded: {icmp.Length} bytes, ICMP type {icmp[20]} code {icmp[21]}, MTU {icmp[26] << 8 | icmp[27]}");

LinkerTunPacketHooks hooks = new LinkerTunPacketHooks();
hooks.Setup(1420, 1200);
// syn is reassigned to a fresh packet because ClampMss above changed the old one in place, so the
// hook sees MSS 1460 again.
hooks.Read(syn = Syn());
Console.WriteLine($"LinkerTunPacketHooks with MTU 1420 and MssFix 1200: MSS read as {syn[42] << 8 | syn[43]}");
