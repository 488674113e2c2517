using System.Buffers.Text;

namespace drarenix.Tools.Sync
{
    /// <summary>
    /// Per-group state an enrolled device holds locally for each logical sync group it's a member of,
    /// keyed by <see cref="DeviceSyncService"/>'s <c>logicalGroupKey</c> (issue #349).
    /// </summary>
    public sealed class SyncGroupSecret
    {
        /// <summary>
        /// Authenticates this device with the worker for this group; the pairing and polling calls
        /// set it on each client they create.
        /// </summary>
        public required string DeviceToken { get; init; }

        public required byte[] GroupKey { get; init; }

        public required string DeviceId { get; init; }

        public required int AppId { get; init; }

        /// <summary>
        /// Highest sequence this device has acknowledged; polling resumes after it, and it never
        /// decreases.
        /// </summary>
        public long LastSeenSeq { get; set; }
    }
}
