namespace linker.messenger.updater
{
    /// <summary>
    /// Written as one raw byte by the serializers, so the underlying type and the values are part
    /// of the wire format: add new steps only with new values.
    /// </summary>
    public enum UpdaterStatus : byte
    {
        None = 0,
        Checking = 1,
        Checked = 2,
        Downloading = 3,
        Downloaded = 4,
        Extracting = 5,
        Extracted = 6
    }
}
