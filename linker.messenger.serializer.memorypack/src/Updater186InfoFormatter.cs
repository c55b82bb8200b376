/*
 * Serializes Updater186Info by wrapping it in SerializableUpdater186Info, which writes a
 * seven-member payload. It reads the value back by unwrapping the wrapper's info field, so
 * six-member payloads also load, with Sync2Server false.
 */
using global::linker.messenger.updater;
using global::MemoryPack;
using global::MemoryPack.Internal;

#pragma warning disable CS0169
#pragma warning disable CS0612
#pragma warning disable SA1129
#pragma warning disable SA1204
#pragma warning disable SA1300
#pragma warning disable SA1307
#pragma warning disable SA1403
#pragma warning disable SA1649
#nullable enable

namespace linker.messenger.serializer.memorypack
{
    public class Updater186InfoFormatter : MemoryPackFormatter<global::linker.messenger.updater.Updater186Info>
    {
        public override void Serialize<TBufferWriter>(ref MemoryPackWriter<TBufferWriter> writer, scoped ref Updater186Info? value)
        {
            // A null value becomes the one-byte null object header, and the wrapper is never built
            // for it.
            if (value is null) { writer.WriteNullObjectHeader(); return; }
            writer.WritePackable(new SerializableUpdater186Info(value));
        }

        public override void Deserialize(ref MemoryPackReader reader, scoped ref Updater186Info? value)
        {
            // The null header is consumed here and null is returned. Any other header is left for
            // ReadPackable, which reads it as the wrapper's member count.
            if (reader.PeekIsNull()) { reader.Advance(1); value = null; return; }
            value = reader.ReadPackable<SerializableUpdater186Info>().info;
        }
    }
}
