/*
 * Gives Sync184Info a MemoryPack wire layout through a readonly struct that wraps one instance.
 * Serialization writes an object header counting one member, followed by the Ids array read
 * through the wrapped object. Deserialization reads that header and rebuilds a new Sync184Info
 * through the private constructor. It accepts a count of 0 or 1 and throws on more. The static
 * constructor registers the formatter the first time the struct is touched.
 */
using global::MemoryPack;
using global::MemoryPack.Internal;
using System;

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
    /// <summary>
    /// Readonly wrapper that gives Sync184Info its wire layout: Ids. Member order is the format,
    /// so new members can only be appended.
    /// </summary>
    [global::MemoryPack.MemoryPackable]
    public readonly struct SerializableSync184Info : global::MemoryPack.IMemoryPackable<SerializableSync184Info>, global::MemoryPack.IMemoryPackFormatterRegister
    {
        /// <summary>
        /// The wrapped object itself is kept off the wire; only the included Ids property below is
        /// written.
        /// </summary>
        [MemoryPackIgnore]
        public readonly global::linker.messenger.sync.Sync184Info info;

        /// <summary>
        /// This is a private getter that reads straight through to the wrapped record, so
        /// serializing never copies the array into the struct.
        /// </summary>
        [global::MemoryPack.MemoryPackInclude]private string[]? Ids => info.Ids;

        /// <summary>
        /// This is the constructor that deserialization calls. Its parameter matches the included
        /// member Ids.
        /// </summary>
        [global::MemoryPack.MemoryPackConstructor]
        private SerializableSync184Info(string[]? ids)
        {
            // Each read builds a new Sync184Info and never reuses a caller's instance.
            this.info = new global::linker.messenger.sync.Sync184Info
            {
                Ids = ids!,
            };
        }

        /// <summary>
        /// Stores the given record as is, for the serialize direction.
        /// </summary>
        public SerializableSync184Info(global::linker.messenger.sync.Sync184Info info)
        {
            this.info = info;
        }

        /// <summary>
        /// Running registration here makes the formatter available before the first Serialize or
        /// Deserialize of this struct.
        /// </summary>
        static SerializableSync184Info()
        {
            MemoryPackFormatterProvider.Register<SerializableSync184Info>();
        }

        [global::MemoryPack.Internal.Preserve]
        static void MemoryPack.IMemoryPackFormatterRegister.RegisterFormatter()
        {
            // The IsRegistered checks leave in place any formatter already registered for the
            // struct or its array. The array form gets a formatter in the same step.
            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.serializer.memorypack.SerializableSync184Info>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.serializer.memorypack.SerializableSync184Info>(new MemoryPack.Formatters.MemoryPackableFormatter<global::linker.messenger.serializer.memorypack.SerializableSync184Info>());
            }
            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.serializer.memorypack.SerializableSync184Info[]>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.serializer.memorypack.SerializableSync184Info[]>(new MemoryPack.Formatters.ArrayFormatter<global::linker.messenger.serializer.memorypack.SerializableSync184Info>());
            }
        }

        [global::MemoryPack.Internal.Preserve]
        static void global::MemoryPack.IMemoryPackable<global::linker.messenger.serializer.memorypack.SerializableSync184Info>.Serialize<TBufferWriter>(ref MemoryPackWriter<TBufferWriter> writer, scoped ref global::linker.messenger.serializer.memorypack.SerializableSync184Info value)
        {
            // A null Ids is written as a null array and read back as null.
            writer.WriteObjectHeader(1);
            writer.WriteArray(value.Ids);
        }

        [global::MemoryPack.Internal.Preserve]
        static void global::MemoryPack.IMemoryPackable<global::linker.messenger.serializer.memorypack.SerializableSync184Info>.Deserialize(ref MemoryPackReader reader, scoped ref global::linker.messenger.serializer.memorypack.SerializableSync184Info value)
        {
            // False means the value was written as null. It then reads back as the default struct,
            // whose info field is null.
            if (!reader.TryReadObjectHeader(out var __count))
            {
                value = default(global::linker.messenger.serializer.memorypack.SerializableSync184Info);
                return;
            }
            // A count of 1 is the layout that Serialize writes: just the Ids array.
            if (__count == 1)
            {
                var __Ids = reader.ReadArray<string>();

                value = new global::linker.messenger.serializer.memorypack.SerializableSync184Info(__Ids!);
            }
            else if (__count > 1)
            {
                // A count above 1 comes from a layout with more members than this reader knows,
                // and it is rejected instead of skipped.
                MemoryPackSerializationException.ThrowInvalidPropertyCount(typeof(global::linker.messenger.serializer.memorypack.SerializableSync184Info), 1, __count);
            }
            else
            {
                // A record with no members keeps Ids null.
                string[]? __Ids = default!;

                // A count of 0 still builds a record, so the result wraps a Sync184Info rather
                // than a null.
                value = new global::linker.messenger.serializer.memorypack.SerializableSync184Info(__Ids);
            }
        }
    }
}
