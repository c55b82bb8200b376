/*
 * Lets MemoryPack write and read an Updater186Info by wrapping it in a readonly struct whose
 * private getters expose seven members. The first six are the members of the 184 wrapper in the
 * same order, and Sync2Server comes last. Serialize writes them behind an object header holding 7.
 * Deserialize rebuilds the object through the private constructor and fills any missing tail with
 * defaults. Because the first six members line up with SerializableUpdater184Info, a payload
 * written by that wrapper (count 6) reads here with Sync2Server false. Appending members keeps
 * older payloads readable, while inserting one would shift every later member.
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
    /// Implements IMemoryPackable and IMemoryPackFormatterRegister on itself, giving MemoryPack
    /// both the read/write code and a registration hook.
    /// </summary>
    [global::MemoryPack.MemoryPackable]
    public readonly struct SerializableUpdater186Info : global::MemoryPack.IMemoryPackable<SerializableUpdater186Info>, global::MemoryPack.IMemoryPackFormatterRegister
    {
        /// <summary>
        /// The wrapped object. It is excluded from the member list and reached only through the
        /// getters. It is null in a default instance.
        /// </summary>
        [MemoryPackIgnore]
        public readonly global::linker.messenger.updater.Updater186Info info;

        /// <summary>
        /// Getter order, constructor parameter order and write order all agree. Sync2Server comes
        /// last so that shorter payloads still line up.
        /// </summary>
        [global::MemoryPack.MemoryPackInclude]private string MachineId => info.MachineId;
        [global::MemoryPack.MemoryPackInclude]private string Version => info.Version;
        [global::MemoryPack.MemoryPackInclude]private global::linker.messenger.updater.UpdaterStatus Status => info.Status;
        [global::MemoryPack.MemoryPackInclude]private long Length => info.Length;
        [global::MemoryPack.MemoryPackInclude]private long Current => info.Current;
        [global::MemoryPack.MemoryPackInclude]private string? ServerVersion => info.ServerVersion;
        [global::MemoryPack.MemoryPackInclude]private bool Sync2Server => info.Sync2Server;

        /// <summary>
        /// Called by Deserialize to create a new Updater186Info from decoded values.
        /// </summary>
        [global::MemoryPack.MemoryPackConstructor]
        private SerializableUpdater186Info(string machineId, string version, global::linker.messenger.updater.UpdaterStatus status, long length, long current, string? serverVersion, bool sync2Server)
        {
            this.info = new global::linker.messenger.updater.Updater186Info
            {
                MachineId = machineId,
                Version = version,
                Status = status,
                Length = length,
                Current = current,
                ServerVersion = serverVersion,
                Sync2Server = sync2Server,
            };
        }

        /// <summary>
        /// Wraps the caller's instance as it is. Updater186InfoFormatter uses this before each
        /// write.
        /// </summary>
        public SerializableUpdater186Info(global::linker.messenger.updater.Updater186Info info)
        {
            this.info = info;
        }

        /// <summary>
        /// Triggers registration with the formatter provider the first time the struct type is
        /// used.
        /// </summary>
        static SerializableUpdater186Info()
        {
            MemoryPackFormatterProvider.Register<SerializableUpdater186Info>();
        }

        /// <summary>
        /// Adds formatters for the struct, for arrays of it and for UpdaterStatus, each only if
        /// none is registered yet. A formatter registered earlier for any of these types is
        /// therefore kept.
        /// </summary>
        [global::MemoryPack.Internal.Preserve]
        static void MemoryPack.IMemoryPackFormatterRegister.RegisterFormatter()
        {
            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info>(new MemoryPack.Formatters.MemoryPackableFormatter<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info>());
            }
            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info[]>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info[]>(new MemoryPack.Formatters.ArrayFormatter<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info>());
            }

            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.updater.UpdaterStatus>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.updater.UpdaterStatus>(new MemoryPack.Formatters.UnmanagedFormatter<global::linker.messenger.updater.UpdaterStatus>());
            }
        }

        /// <summary>
        /// Writes the count 7, then MachineId, Version, the Status/Length/Current block,
        /// ServerVersion and Sync2Server.
        /// </summary>
        [global::MemoryPack.Internal.Preserve]
        static void global::MemoryPack.IMemoryPackable<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info>.Serialize<TBufferWriter>(ref MemoryPackWriter<TBufferWriter> writer, scoped ref global::linker.messenger.serializer.memorypack.SerializableUpdater186Info value)
        {
            writer.WriteObjectHeader(7);
            writer.WriteString(value.MachineId);
            writer.WriteString(value.Version);
            // Three unmanaged values are written together here. The short-count branch of
            // Deserialize reads the same bytes one value at a time.
            writer.WriteUnmanaged(value.Status, value.Length, value.Current);
            writer.WriteString(value.ServerVersion);
            // Written after the layout shared with SerializableUpdater184Info. That wrapper's
            // Deserialize throws on this payload, because 7 exceeds its count of 6.
            writer.WriteUnmanaged(value.Sync2Server);
        }

        /// <summary>
        /// Dispatches on the member count: 7 is the full layout, anything above 7 throws, and
        /// anything below 7 reads the members present and defaults the rest.
        /// </summary>
        [global::MemoryPack.Internal.Preserve]
        static void global::MemoryPack.IMemoryPackable<global::linker.messenger.serializer.memorypack.SerializableUpdater186Info>.Deserialize(ref MemoryPackReader reader, scoped ref global::linker.messenger.serializer.memorypack.SerializableUpdater186Info value)
        {
            // A null header yields a default wrapper whose info is null.
            if (!reader.TryReadObjectHeader(out var __count))
            {
                value = default(global::linker.messenger.serializer.memorypack.SerializableUpdater186Info);    
                return;
            }
            // Full layout, exactly as Serialize writes it.
            if (__count == 7)
            {
                var __MachineId = reader.ReadString();
                var __Version = reader.ReadString();
                reader.ReadUnmanaged(out global::linker.messenger.updater.UpdaterStatus __Status, out long __Length, out long __Current);
                var __ServerVersion = reader.ReadString();
                reader.ReadUnmanaged(out bool __Sync2Server);

                value = new global::linker.messenger.serializer.memorypack.SerializableUpdater186Info(__MachineId!, __Version!, __Status, __Length, __Current, __ServerVersion, __Sync2Server);
            }
            else if (__count > 7)
            {
                // Extra members cannot be mapped to this type, so reading stops with an exception.
                MemoryPackSerializationException.ThrowInvalidPropertyCount(typeof(global::linker.messenger.serializer.memorypack.SerializableUpdater186Info), 7, __count);
            }
            else
            {
                // Missing members stay null, the default UpdaterStatus, 0 or false.
                string? __MachineId = default!;
                string? __Version = default!;
                global::linker.messenger.updater.UpdaterStatus __Status = default!;
                long __Length = default!;
                long __Current = default!;
                string? __ServerVersion = default!;
                bool __Sync2Server = default!;

                // Each nested level reads one more member. For example, a count of 6, as
                // SerializableUpdater184Info writes, reads up to ServerVersion and leaves
                // Sync2Server false.
                if (__count != 0)
                {
                    __MachineId = reader.ReadString();

                    if (__count != 1)
                    {
                        __Version = reader.ReadString();

                        if (__count != 2)
                        {
                            reader.ReadUnmanaged(out __Status);

                            if (__count != 3)
                            {
                                reader.ReadUnmanaged(out __Length);

                                if (__count != 4)
                                {
                                    reader.ReadUnmanaged(out __Current);

                                    if (__count != 5)
                                    {
                                        __ServerVersion = reader.ReadString();

                                        if (__count != 6)
                                        {
                                            reader.ReadUnmanaged(out __Sync2Server);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // Both the short and the full path build through the private constructor, so info
                // is set whenever a non-null header does not lead to the exception.
                value = new global::linker.messenger.serializer.memorypack.SerializableUpdater186Info(__MachineId!, __Version!, __Status, __Length, __Current, __ServerVersion, __Sync2Server);
            }
        }
    }
}
