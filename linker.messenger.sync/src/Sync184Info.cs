/*
 * Extends SyncInfo with an array of id strings.
 */
namespace linker.messenger.sync;

public sealed class Sync184Info : SyncInfo
{
    public Sync184Info() { }

    /// <summary>
    /// Null until assigned, since it has no initializer.
    /// </summary>
    public string[] Ids { get; set; }
}
