/*
 * Checks that the registered MemoryPack formatters round-trip the updater and sync records, that
 * null values survive, and how the two updater layouts read each other's bytes. The static
 * constructor registers the formatters once, before any test serializes.
 */
using linker.messenger.serializer.memorypack;
using linker.messenger.sync;
using linker.messenger.updater;
using MemoryPack;
using Xunit;

namespace linker.tests
{
    public class SerializerTests
    {
        static SerializerTests()
        {
            MemoryPackFormatterProvider.Register(new Updater184InfoFormatter());
            MemoryPackFormatterProvider.Register(new Updater186InfoFormatter());
            MemoryPackFormatterProvider.Register(new Sync184InfoFormatter());
        }

        /// <summary>
        /// Serializes with the static type T, so the formatter for T writes the bytes and reads
        /// them back.
        /// </summary>
        private static T RoundTrip<T>(T value) => MemoryPackSerializer.Deserialize<T>(MemoryPackSerializer.Serialize(value));

        /// <summary>
        /// Updater186Info can be assigned to Updater184Info, so this single sample serves both
        /// layouts.
        /// </summary>
        private static Updater186Info NewUpdater186() => new Updater186Info
        {
            MachineId = "m1", Version = "1.8.4", Status = UpdaterStatus.Downloading, Length = 5000, Current = 1200, ServerVersion = "1.8.6", Sync2Server = true
        };

        private static void AssertSame184(Updater184Info expected, Updater184Info actual)
        {
            Assert.Equal((expected.MachineId, expected.Version, expected.Status, expected.Length, expected.Current, expected.ServerVersion),
                (actual.MachineId, actual.Version, actual.Status, actual.Length, actual.Current, actual.ServerVersion));
        }

        [Fact]
        public void Updater184InfoRoundTripsAndNullStaysNull()
        {
            Updater184Info info = NewUpdater186();
            AssertSame184(info, RoundTrip(info));
            // A null record must serialize and come back as null, not as an empty record.
            Assert.Null(RoundTrip<Updater184Info>(null));
        }

        [Fact]
        public void Updater186InfoRoundTripsAndReadsOlderButNotNewerLayouts()
        {
            Updater186Info info = NewUpdater186();
            Updater186Info back = RoundTrip(info);
            AssertSame184(info, back);
            Assert.True(back.Sync2Server);

            // Serializing through the static type Updater184Info writes only the older fields,
            // leaving out Sync2Server.
            Updater184Info older = info;
            Updater186Info upgraded = MemoryPackSerializer.Deserialize<Updater186Info>(MemoryPackSerializer.Serialize(older));
            AssertSame184(info, upgraded);
            // The newer reader fills in the older bytes, and Sync2Server stays at its default of
            // false.
            Assert.False(upgraded.Sync2Server);

            byte[] newer = MemoryPackSerializer.Serialize(info);
            // Bytes in the newer layout hold more members than the older reader accepts, so the
            // read throws.
            Assert.Throws<MemoryPackSerializationException>(() => MemoryPackSerializer.Deserialize<Updater184Info>(newer));
        }

        [Fact]
        public void Sync184InfoRoundTripsIdsAndNullIds()
        {
            Assert.Equal(new[] { "a", "b" }, RoundTrip(new Sync184Info { Ids = ["a", "b"] }).Ids);
            // A record whose Ids was never set keeps Ids null after the round trip.
            Assert.Null(RoundTrip(new Sync184Info()).Ids);
        }
    }
}
