/*
 * Adds a Sync2Server boolean to Updater184Info; being sealed, it cannot be derived further.
 */
namespace linker.messenger.updater
{
    public sealed class Updater186Info : Updater184Info
    {
        public bool Sync2Server { get; set; }
    }
}
