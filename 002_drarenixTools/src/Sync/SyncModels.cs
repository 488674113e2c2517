using System;
using System.Collections.Generic;

namespace drarenix.Tools.Sync
{
    /// <summary>
    /// Result of one <see cref="DeviceSyncService.PollChangesAsync"/> pass.
    /// <see cref="ResyncRequired"/> means this device's position has fallen off the retained
    /// history window — <see cref="Changes"/> will be empty and any local data that merges
    /// through the Sync engine needs a fresh full import before calling
    /// <see cref="DeviceSyncService.AcknowledgeChangesAsync"/>.
    /// <see cref="CredentialsInvalid"/> means the worker reports the local device token is
    /// permanently rejected, so retrying won't recover on its own.
    /// </summary>
    public sealed record SyncPollResult(IReadOnlyList<SyncChange> Changes, bool ResyncRequired)
    {
        /// <summary>
        /// Set only on the poll failure path, and only for an Unauthorized response whose message
        /// does not mention "device token"; it is false whenever Changes came back from the worker.
        /// </summary>
        public bool CredentialsInvalid { get; init; }
    }

    /// <summary>
    /// One decrypted change received from another device in the group.
    /// <see cref="ContentType"/> is whatever string the publishing device passed to
    /// <see cref="DeviceSyncService.PublishChangeAsync"/> — settings blobs and data-merge
    /// events travel the same channel, distinguished only by this string.
    /// </summary>
    public sealed record SyncChange(long Seq, byte[] Plaintext, string ContentType, DateTime CreatedAtUtc);
}
