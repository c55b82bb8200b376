/*
 * Lets MemoryPack write and read an Updater184Info by wrapping it in a readonly struct whose
 * private getters expose six of its members. The formatter in Updater184InfoFormatter.cs builds
 * this wrapper around an instance before writing, and takes info back out after reading. Serialize
 * writes the six members in a fixed order behind an object header that carries the count 6.
 * Deserialize rebuilds the object through the private constructor and also accepts shorter member
 * lists. The member order is the wire format, so reordering the properties or the writes breaks
 * payloads already written.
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
    /// Implements IMemoryPackable and IMemoryPackFormatterRegister on itself, so MemoryPack finds
    /// both the read/write code and the registration hook on this type.
    /// </summary>
    [global::MemoryPack.MemoryPackable]
    public readonly struct SerializableUpdater184Info : global::MemoryPack.IMemoryPackable<SerializableUpdater184Info>, global::MemoryPack.IMemoryPackFormatterRegister
    {
        /// <summary>
        /// The wrapped object. It is excluded from the member list and reached only through the
        /// getters below. In a default instance it is null.
        /// </summary>
        [MemoryPackIgnore]
        public readonly global::linker.messenger.updater.Updater184Info info;

        /// <summary>
        /// Each getter forwards to info. Their declaration order matches the write order in
        /// Serialize and the parameter order of the constructor below.
        /// </summary>
        [global::MemoryPack.MemoryPackInclude]private string MachineId => info.MachineId;
        [global::MemoryPack.MemoryPackInclude]private string Version => info.Version;
        [global::MemoryPack.MemoryPackInclude]private global::linker.messenger.updater.UpdaterStatus Status => info.Status;
        [global::MemoryPack.MemoryPackInclude]private long Length => info.Length;
        [global::MemoryPack.MemoryPackInclude]private long Current => info.Current;
        [global::MemoryPack.MemoryPackInclude]private string? ServerVersion => info.ServerVersion;

        /// <summary>
        /// Deserialize uses this to create a new Updater184Info from decoded values. It is private,
        /// so outside code wraps an existing instance through the public constructor instead.
        /// </summary>
        [global::MemoryPack.MemoryPackConstructor]
        private SerializableUpdater184Info(string machineId, string version, global::linker.messenger.updater.UpdaterStatus status, long length, long current, string? serverVersion)
        {
            this.info = new global::linker.messenger.updater.Updater184Info
            {
                MachineId = machineId,
                Version = version,
                Status = status,
                Length = length,
                Current = current,
                ServerVersion = serverVersion,
            };
        }

        /// <summary>
        /// Wraps the caller's instance as it is, without taking its members apart.
        /// Updater184InfoFormatter calls this before each write.
        /// </summary>
        public SerializableUpdater184Info(global::linker.messenger.updater.Updater184Info info)
        {
            this.info = info;
        }

        /// <summary>
        /// Registers with the formatter provider the first time the struct type is used, so
        /// WritePackable and ReadPackable can find it.
        /// </summary>
        static SerializableUpdater184Info()
        {
            MemoryPackFormatterProvider.Register<SerializableUpdater184Info>();
        }

        /// <summary>
        /// Registers a formatter for the struct, one for arrays of it, and an unmanaged formatter
        /// for UpdaterStatus. Each step is skipped when a formatter is already registered, so
        /// earlier registrations stay in place.
        /// </summary>
        [global::MemoryPack.Internal.Preserve]
        static void MemoryPack.IMemoryPackFormatterRegister.RegisterFormatter()
        {
            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info>(new MemoryPack.Formatters.MemoryPackableFormatter<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info>());
            }
            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info[]>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info[]>(new MemoryPack.Formatters.ArrayFormatter<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info>());
            }

            if (!MemoryPackFormatterProvider.IsRegistered<global::linker.messenger.updater.UpdaterStatus>())
            {
                MemoryPackFormatterProvider.Register<global::linker.messenger.updater.UpdaterStatus>(new MemoryPack.Formatters.UnmanagedFormatter<global::linker.messenger.updater.UpdaterStatus>());
            }
        }

        /// <summary>
        /// Writes the header, then MachineId, Version, the Status/Length/Current block and
        /// ServerVersion, in that order.
        /// </summary>
        [global::MemoryPack.Internal.Preserve]
        static void global::MemoryPack.IMemoryPackable<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info>.Serialize<TBufferWriter>(ref MemoryPackWriter<TBufferWriter> writer, scoped ref global::linker.messenger.serializer.memorypack.SerializableUpdater184Info value)
        {
            // The count lets Deserialize tell a full payload from a shorter one.
            writer.WriteObjectHeader(6);
            writer.WriteString(value.MachineId);
            writer.WriteString(value.Version);
            // Status, Length and Current are written together as one unmanaged block. The
            // short-count branch of Deserialize reads the same bytes one value at a time, in the
            // same order.
            writer.WriteUnmanaged(value.Status, value.Length, value.Current);
            writer.WriteString(value.ServerVersion);
        }

        /// <summary>
        /// Reads the header and then picks one of three paths by member count: exactly 6 reads
        /// everything, more than 6 throws, and fewer reads only the leading members and leaves the
        /// rest at their defaults.
        /// </summary>
        [global::MemoryPack.Internal.Preserve]
        static void global::MemoryPack.IMemoryPackable<global::linker.messenger.serializer.memorypack.SerializableUpdater184Info>.Deserialize(ref MemoryPackReader reader, scoped ref global::linker.messenger.serializer.memorypack.SerializableUpdater184Info value)
        {
            // A null header yields a default wrapper whose info is null.
            if (!reader.TryReadObjectHeader(out var __count))
            {
                value = default(global::linker.messenger.serializer.memorypack.SerializableUpdater184Info);    
                return;
            }
            // Full layout, exactly as Serialize writes it.
            if (__count == 6)
            {
                var __MachineId = reader.ReadString();
                var __Version = reader.ReadString();
                reader.ReadUnmanaged(out global::linker.messenger.updater.UpdaterStatus __Status, out long __Length, out long __Current);
                var __ServerVersion = reader.ReadString();

                value = new global::linker.messenger.serializer.memorypack.SerializableUpdater184Info(__MachineId!, __Version!, __Status, __Length, __Current, __ServerVersion);
            }
            else if (__count > 6)
            {
                // A payload with more members than this type knows cannot be mapped, so reading
                // stops with an exception.
                MemoryPackSerializationException.ThrowInvalidPropertyCount(typeof(global::linker.messenger.serializer.memorypack.SerializableUpdater184Info), 6, __count);
            }
            else
            {
                // Defaults for members missing from a shorter payload: null strings, the default
                // UpdaterStatus and zero for both lengths.
                string? __MachineId = default!;
                string? __Version = default!;
                global::linker.messenger.updater.UpdaterStatus __Status = default!;
                long __Length = default!;
                long __Current = default!;
                string? __ServerVersion = default!;

                // Each nested test reads one more member only while the count allows it. For
                // example, a count of 3 reads MachineId, Version and Status, then leaves Length
                // and Current at 0 and ServerVersion null.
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
                                    }
                                }
                            }
                        }
                    }
                }


                // Both the full and the short path build through the private constructor, so info
                // is set whenever a non-null header does not lead to the exception.
                value = new global::linker.messenger.serializer.memorypack.SerializableUpdater184Info(__MachineId!, __Version!, __Status, __Length, __Current, __ServerVersion);
            }
        }
    }
}
