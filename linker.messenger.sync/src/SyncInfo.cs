namespace linker.messenger.sync;

/// <summary>
/// Base of the versioned sync records.
/// </summary>
public class SyncInfo
{
}
