/*
 * Extends UpdaterInfo170 by one settable ServerVersion string and nothing else.
 */
namespace linker.messenger.updater
{
    public class Updater184Info : UpdaterInfo170
    {
        public string ServerVersion { get; set; }
    }
}
