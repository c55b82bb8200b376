namespace linker.messenger.updater
{
    /// <summary>
    /// Update state of one machine: its version, the step it is at and the download progress.
    /// </summary>
    public class UpdaterInfo170
    {
        public string MachineId { get; set; }
        public string Version { get; set; }
        public UpdaterStatus Status { get; set; }
        public long Length { get; set; }
        public long Current { get; set; }
    }
}
