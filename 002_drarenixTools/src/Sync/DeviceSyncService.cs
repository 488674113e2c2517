using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace drarenix.Tools.Sync
{
    /// <summary>
    /// High-level lifecycle for syncing a bounded group of one person's own computers.
    /// </summary>
    /// <remarks>
    /// <para>Bounded membership (issue #333): this is one person's own group, auto-bootstrapped
    /// by the first device with no ceremony, with new devices joining via a QR then short-code
    /// handshake on an already-enrolled device.</para>
    /// </remarks>
    public static class DeviceSyncService
    {
        /// <summary>
        /// Shared by both pairing poll loops; neither loop has its own deadline, so only the
        /// caller's cancellation token or a state change on the relay ends them.
        /// </summary>
        private static readonly TimeSpan PairingPollInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Keyed by session token. An entry lives from BeginAddDeviceAsync until
        /// WaitForPairingCompletionAsync removes it, so each session can be completed at most once;
        /// a session that is never awaited keeps its client and ephemeral key here.
        /// </summary>
        private static readonly ConcurrentDictionary<string, PendingPairing> _pendingPairings = new ConcurrentDictionary<string, PendingPairing>();

        public static string BaseUrl { get; set; } = "";

        public static string ApiKey { get; set; } = "";

        /// <summary>The id of the owning app (issue #349).</summary>
        public static int AppId { get; set; }

        /// <summary>Platform-specific secure storage (MAUI SecureStorage / WinUI PasswordVault).</summary>
        public static ISyncKeyStore? KeyStore { get; set; }

        /// <summary>
        /// Camera scanner for the joining side of key-wrap pairing. Left null by default;
        /// set it before using <see cref="JoinViaQrAsync"/>.
        /// </summary>
        public static IQrScanner? QrScanner { get; set; }

        // --- Membership --------------------------------------------------------

        /// <summary>True if a sync group has ever been established for this app on this device.</summary>
        public static async Task<bool> IsInGroupAsync(string logicalGroupKey)
        {
            if (KeyStore is null)
                return false;
            return await KeyStore.LoadGroupSecretAsync(logicalGroupKey).ConfigureAwait(false) is not null;
        }

        /// <summary>
        /// Auto-bootstraps a solo group for <paramref name="logicalGroupKey"/> if this device has never
        /// been in one for it. No-op (returns false) if already in one.
        /// </summary>
        public static async Task<bool> CreateSoloGroupAsync(string logicalGroupKey, string deviceLabel, string ownerEmail = "")
        {
            RequireConfigured();
            // Runs before any key store access or network call, so the install token is in place
            // for the requests below.
            await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
            var keyStore = RequireKeyStore();

            // An existing secret means this device already belongs to a group for this key;
            // creating another would overwrite its token and group key.
            if (await keyStore.LoadGroupSecretAsync(logicalGroupKey).ConfigureAwait(false) is not null)
                return false;

            try
            {
                var deviceId = SyncCryptography.GenerateDeviceId();
                var client = new DeviceSyncClient(BaseUrl, ApiKey);
                // A null email becomes "" rather than null, so the worker always receives a
                // string.
                var reg = await client.CreateGroupAsync(deviceId, deviceLabel, ownerEmail?.Trim() ?? "").ConfigureAwait(false);
                if (reg is null)
                    return false;

                // The group key is generated only on this device and stored next to the token; the
                // worker receives the device id and label but never this key.
                await keyStore.StoreGroupSecretAsync(logicalGroupKey, new SyncGroupSecret
                {
                    DeviceToken = reg.DeviceToken,
                    GroupKey = SyncCryptography.GenerateGroupKey(),
                    DeviceId = reg.DeviceId,
                    AppId = AppId
                }).ConfigureAwait(false);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] CreateSoloGroupAsync failed: " + ex.Message);
                return false;
            }
        }

        // --- Sync-Group-email ceremony (issue #351) -----------------------------
        // Verifies the group's owner email with a code sent by the worker; the code can be
        // re-sent on its own if the create-time send did not arrive.

        /// <summary>
        /// Submits the 6-digit code (issue #351) emailed by the worker at createGroup time. Returns
        /// whether the worker accepted it.
        /// </summary>
        public static async Task<bool> VerifySyncGroupEmailAsync(string logicalGroupKey, string code)
        {
            RequireConfigured();
            var secret = await RequireSecretAsync(logicalGroupKey).ConfigureAwait(false);
            // A missing secret or a blank code returns false without a network call.
            if (secret is null || string.IsNullOrWhiteSpace(code))
                return false;

            try
            {
                var client = new DeviceSyncClient(BaseUrl, ApiKey) { DeviceToken = secret.DeviceToken };
                // A rejected code reaches here as an exception and so maps to false below; true
                // means only that the call did not throw.
                await client.VerifyGroupEmailAsync(code.Trim()).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] VerifySyncGroupEmailAsync failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Re-sends the Sync-Group-email code (issue #351). The recovery path when the
        /// createGroup-time send attempt did not arrive.
        /// </summary>
        public static async Task<bool> ResendSyncGroupEmailAsync(string logicalGroupKey)
        {
            RequireConfigured();
            var secret = await RequireSecretAsync(logicalGroupKey).ConfigureAwait(false);
            if (secret is null)
                return false;

            try
            {
                var client = new DeviceSyncClient(BaseUrl, ApiKey) { DeviceToken = secret.DeviceToken };
                // True means only that the request did not throw, not that the email arrived.
                await client.ResendGroupEmailAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] ResendSyncGroupEmailAsync failed: " + ex.Message);
                return false;
            }
        }

        // --- Pairing: EXISTING (already-enrolled) device's side ----------------

        /// <summary>
        /// The existing device's half of the key-wrap pairing handshake — returns the QR code to
        /// display; the caller should then await <see cref="WaitForPairingCompletionAsync"/>.
        /// Returns null when this device isn't in a group yet (no secret to wrap and hand over)
        /// or when the pairing session could not be started.
        /// </summary>
        public static async Task<PairingQrPayload?> BeginAddDeviceAsync(string logicalGroupKey, string deviceLabel)
        {
            RequireConfigured();
            await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
            var keyStore = RequireKeyStore();

            var secret = await keyStore.LoadGroupSecretAsync(logicalGroupKey).ConfigureAwait(false);
            if (secret is null)
            {
                Logger.Log("[Sync] BeginAddDeviceAsync failed: no local group found for this key.");
                return null;
            }

            EphemeralKeyPair? ephemeral = null;
            try
            {
                var client = new DeviceSyncClient(BaseUrl, ApiKey) { DeviceToken = secret.DeviceToken };
                // A fresh key pair per session; its public half goes both to the relay and into
                // the QR, so the joiner can derive the same wrap key.
                ephemeral = SyncCryptography.GenerateEphemeralKeyPair();
                var start = await client.StartPairingAsync(ephemeral.PublicKeyBase64).ConfigureAwait(false);
                if (start is null)
                {
                    // Disposed here only because no pending entry took ownership; once stored,
                    // WaitForPairingCompletionAsync is responsible for disposal.
                    ephemeral.Dispose();
                    return null;
                }

                // The group key is captured now, so a later change to the stored secret does not
                // affect what this session hands over.
                _pendingPairings[start.SessionToken] = new PendingPairing(client, ephemeral, secret.GroupKey);

                // The QR carries this device's BaseUrl and AppId, and the joiner uses those
                // instead of its own settings.
                var scanUri = SyncPairingUri.Encode(AppId, BaseUrl, start.SessionToken, Convert.FromBase64String(ephemeral.PublicKeyBase64));
                return new PairingQrPayload(scanUri, start.SessionToken, start.ExpiresAt);
            }
            catch (Exception ex)
            {
                ephemeral?.Dispose();
                Logger.Log("[Sync] BeginAddDeviceAsync failed: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Completes the pairing session started by <see cref="BeginAddDeviceAsync"/>: polls
        /// for the joiner's public key, derives the wrapping key and computes the SAS, calls
        /// <paramref name="confirmSasAsync"/> once with that SAS, and — only if it returns
        /// true — wraps and delivers the group key for the new device to collect.
        /// </summary>
        /// <remarks>
        /// <para>Because <paramref name="confirmSasAsync"/> is a <i>required</i> parameter
        /// (no optional/silent-auto-accept overload is offered) and this method only ever
        /// calls it for a known session that has genuinely joined, every caller of this
        /// method is compiled against a human-verified SAS.</para>
        /// <para>Failures and cancellation are treated as <c>ok = false</c>, never as an
        /// implicit SAS pass — silence can never mean "verified."</para>
        /// </remarks>
        public static async Task<PairingCompletionResult> WaitForPairingCompletionAsync(
            string sessionToken,
            Func<string, CancellationToken, Task<bool>> confirmSasAsync,
            CancellationToken cancellationToken = default)
        {
            if (confirmSasAsync is null)
                throw new ArgumentNullException(nameof(confirmSasAsync),
                    "A SAS confirmation callback is required — pairing must not proceed without user verification of the security code.");

            // Removing before the loop means a second call with the same token returns an error
            // right away and cannot deliver the key twice.
            if (!_pendingPairings.TryRemove(sessionToken, out var pending))
                return new PairingCompletionResult(false, null, "Unknown or already-completed pairing session.");

            try
            {
                PairingStatusResult status;
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    status = await pending.Client.GetPairingStatusAsync(sessionToken).ConfigureAwait(false);
                    // Any other status, including a null response, keeps polling until the joiner
                    // posts its key or the token is cancelled.
                    if (status is not null && status.Status == "joined" && status.JoinerPubKey is not null)
                        break;
                    await Task.Delay(PairingPollInterval, cancellationToken).ConfigureAwait(false);
                }

                // The session token is mixed into the derivation, so a key pair reused in another
                // session yields a different wrap key and SAS.
                var wrapKey = SyncCryptography.DeriveWrapKey(pending.Ephemeral.Ecdh,
                    Convert.FromBase64String(status.JoinerPubKey!), System.Text.Encoding.UTF8.GetBytes(sessionToken));
                // Both sides derive the same wrap key only if each received the other's real
                // public key, so matching codes on both screens are the check that no one swapped
                // keys in transit.
                var sas = SyncCryptography.ComputeSas(wrapKey);

                var confirmed = await confirmSasAsync(sas, cancellationToken).ConfigureAwait(false);
                if (!confirmed)
                {
                    // No server-side cleanup of the session — this device simply doesn't deliver the key.
                    return new PairingCompletionResult(false, null, "Pairing cancelled: the security code was not confirmed.");
                }

                // The group key leaves this device only in this wrapped form, and only after the
                // user has confirmed.
                var wrappedGroupKey = SyncCryptography.Encrypt(wrapKey, pending.GroupKey);
                await pending.Client.DeliverWrappedKeyAsync(sessionToken, Convert.ToBase64String(wrappedGroupKey)).ConfigureAwait(false);
                return new PairingCompletionResult(true, null, null);
            }
            catch (OperationCanceledException)
            {
                return new PairingCompletionResult(false, null, "Pairing was cancelled or timed out.");
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] WaitForPairingCompletionAsync failed: " + ex.Message);
                return new PairingCompletionResult(false, null, ex.Message);
            }
            finally
            {
                // Runs on every exit path, including the early returns, because the entry was
                // already removed from the dictionary.
                pending.Ephemeral.Dispose();
            }
        }

        // --- Pairing: NEW (joining) device's side ------------------------------

        /// <summary>
        /// The new device's half of the key-wrap pairing handshake — scans <see cref="QrScanner"/>'s
        /// QR, posts this device, derives the wrapping key and SAS, calls
        /// <paramref name="confirmSasAsync"/> once with that SAS, and — only if it returns
        /// true — waits for the existing device to wrap and deliver the group key before
        /// storing it locally.
        /// </summary>
        /// <remarks>
        /// <para>Because <paramref name="confirmSasAsync"/> is a <i>required</i> parameter
        /// (no optional/silent-auto-accept overload is offered), every caller of this method
        /// is compiled against a human-verified SAS.</para>
        /// <para>Failures and cancellation are treated as <c>ok = false</c>, never as an
        /// implicit SAS pass — silence can never mean "verified."</para>
        /// </remarks>
        public static async Task<PairingCompletionResult> JoinViaQrAsync(
            string logicalGroupKey,
            string deviceLabel,
            Func<string, CancellationToken, Task<bool>> confirmSasAsync,
            CancellationToken cancellationToken = default)
        {
            RequireConfigured();
            await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
            var keyStore = RequireKeyStore();

            if (QrScanner is null)
                throw new InvalidOperationException("DeviceSyncService.QrScanner must be set before calling JoinViaQrAsync.");

            if (confirmSasAsync is null)
                throw new ArgumentNullException(nameof(confirmSasAsync),
                    "A SAS confirmation callback is required — pairing must not proceed without user verification of the security code.");

            // Declared outside the try so the finally can dispose it, and null-conditional because
            // the scan or parse can fail before a pair exists.
            EphemeralKeyPair? ephemeral = null;
            try
            {
                var scanned = await QrScanner.ScanAsync(cancellationToken).ConfigureAwait(false);
                // A null or empty scan result is treated as the user cancelling, not as an error.
                if (string.IsNullOrEmpty(scanned))
                    return new PairingCompletionResult(false, null, "Scan was cancelled.");

                if (!SyncPairingUri.TryParse(scanned, out var payload) || payload is null)
                    return new PairingCompletionResult(false, null, "Invalid or unrecognized QR code.");

                ephemeral = SyncCryptography.GenerateEphemeralKeyPair();
                // The endpoint comes from the scanned payload, while the API key comes from this
                // device's own configuration.
                var client = new DeviceSyncClient(payload.BaseUrl, ApiKey);

                var join = await client.JoinPairingAsync(payload.SessionToken, ephemeral.PublicKeyBase64).ConfigureAwait(false);
                if (join is null)
                    return new PairingCompletionResult(false, null, "Failed to join pairing session.");

                var wrapKey = SyncCryptography.DeriveWrapKey(ephemeral.Ecdh,
                    Convert.FromBase64String(join.InitiatorPubKey), System.Text.Encoding.UTF8.GetBytes(payload.SessionToken));
                var sas = SyncCryptography.ComputeSas(wrapKey);

                var confirmed = await confirmSasAsync(sas, cancellationToken).ConfigureAwait(false);
                if (!confirmed)
                {
                    // Abort the session: no key, no server-side cleanup.
                    return new PairingCompletionResult(false, null, "Pairing cancelled: the security code was not confirmed.");
                }

                CollectKeyResult collected;
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    collected = await client.CollectWrappedKeyAsync(payload.SessionToken).ConfigureAwait(false);
                    // Polls until the initiator delivers, so an initiator that declines the code
                    // leaves this loop waiting until the token is cancelled.
                    if (collected is not null && collected.Status == "completed" && collected.WrappedGroupKey is not null)
                        break;
                    await Task.Delay(PairingPollInterval, cancellationToken).ConfigureAwait(false);
                }

                // A wrong wrap key fails here and is reported by the general catch; nothing is
                // stored in that case.
                var groupKey = SyncCryptography.Decrypt(wrapKey, Convert.FromBase64String(collected.WrappedGroupKey!));
                // The device id is generated only after the group key is unwrapped, so a failed
                // handshake leaves no id and no group registration.
                var myDeviceId = SyncCryptography.GenerateDeviceId();
                var finalized = await client.FinalizePairingAsync(payload.SessionToken, myDeviceId, deviceLabel).ConfigureAwait(false);
                if (finalized is null)
                    return new PairingCompletionResult(false, null, "Failed to finalize pairing.");

                // The AppId comes from the QR, not from this device's settings, so the stored
                // secret matches the initiating device's app.
                await keyStore.StoreGroupSecretAsync(logicalGroupKey, new SyncGroupSecret
                {
                    DeviceToken = finalized.DeviceToken,
                    GroupKey = groupKey,
                    DeviceId = finalized.DeviceId,
                    AppId = payload.AppId
                }).ConfigureAwait(false);

                return new PairingCompletionResult(true, finalized.DeviceId, null);
            }
            catch (OperationCanceledException)
            {
                return new PairingCompletionResult(false, null, "Pairing was cancelled or timed out.");
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] JoinViaQrAsync failed: " + ex.Message);
                return new PairingCompletionResult(false, null, ex.Message);
            }
            finally
            {
                ephemeral?.Dispose();
            }
        }

        // --- Publishing / polling / acking ------------------------------------

        /// <summary>
        /// Encrypts <paramref name="plaintextPayload"/> with this device's group key and
        /// publishes it to the sync group under <paramref name="contentType"/>.
        /// </summary>
        public static async Task<bool> PublishChangeAsync(string logicalGroupKey, byte[] plaintextPayload, string contentType = "app-data")
        {
            RequireConfigured();
            var secret = await RequireSecretAsync(logicalGroupKey).ConfigureAwait(false);
            if (secret is null)
                return false;

            try
            {
                var client = new DeviceSyncClient(BaseUrl, ApiKey) { DeviceToken = secret.DeviceToken };
                // A fresh encryption per publish under the shared group key; the worker sees only
                // ciphertext and the plain contentType string.
                var ciphertext = SyncCryptography.Encrypt(secret.GroupKey, plaintextPayload);
                var seq = await client.PublishMessageAsync(ciphertext, contentType).ConfigureAwait(false);
                // A null sequence from the worker counts as failure even though no exception was
                // thrown.
                return seq is not null;
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] PublishChangeAsync failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Fetches and decrypts changes newer than this device's last acknowledged sequence.
        /// See <see cref="SyncPollResult.ResyncRequired"/> for the full-import case — an empty
        /// batch, not an error.
        /// </summary>
        public static async Task<SyncPollResult> PollChangesAsync(string logicalGroupKey, int limit = 200)
        {
            RequireConfigured();
            var secret = await RequireSecretAsync(logicalGroupKey).ConfigureAwait(false);
            if (secret is null)
                return new SyncPollResult(Array.Empty<SyncChange>(), false);

            try
            {
                var client = new DeviceSyncClient(BaseUrl, ApiKey) { DeviceToken = secret.DeviceToken };
                // Reads from LastSeenSeq, which moves only in AcknowledgeChangesAsync, so the same
                // changes come back until they are acknowledged.
                var poll = await client.PollMessagesAsync(secret.LastSeenSeq, limit).ConfigureAwait(false);

                if (poll.ResyncRequired)
                    return new SyncPollResult(Array.Empty<SyncChange>(), true);

                var changes = new List<SyncChange>(poll.Messages.Length);
                foreach (var msg in poll.Messages)
                {
                    // One undecryptable message throws and drops the whole batch, so the changes
                    // already decrypted in this pass are not returned either.
                    var plaintext = SyncCryptography.Decrypt(secret.GroupKey, Convert.FromBase64String(msg.Ciphertext));
                    changes.Add(new SyncChange(msg.Seq, plaintext, msg.ContentType, msg.CreatedAt));
                }

                return new SyncPollResult(changes, false);
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] PollChangesAsync failed: " + ex.Message);

                // A permanent 401 — the per-group token this device holds is confirmed
                // rejected, not just a momentary/empty response. The one exception is an
                // offline-mode (solo group) token the client failed to renew while offline
                // (Worker.js, issue #333 soft-expiry): per that design the token is still
                // accepted whenever the worker next reaches it, so treating it as permanently
                // invalid here would be wrong — that case is a transient, recoverable
                // condition, and this flag is for the genuinely dead-end case only.
                var result = new SyncPollResult(Array.Empty<SyncChange>(), false)
                {
                    CredentialsInvalid = ex is DeviceSyncApiException dsx && dsx.StatusCode == System.Net.HttpStatusCode.Unauthorized
                        && !ex.Message.Contains("device token", StringComparison.OrdinalIgnoreCase)
                };

                return result;
            }
        }

        /// <summary>
        /// Acknowledges receipt of every change up to and including
        /// <paramref name="throughSeq"/>, and remembers that position locally so the next
        /// <see cref="PollChangesAsync"/> doesn't re-fetch it. Call this only after the
        /// caller has durably applied <see cref="SyncPollResult.Changes"/> — or, when
        /// <see cref="SyncPollResult.ResyncRequired"/> was true, after a full import
        /// has seeded local state up to that sequence.
        /// </summary>
        public static async Task<bool> AcknowledgeChangesAsync(string logicalGroupKey, long throughSeq)
        {
            RequireConfigured();
            await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
            var keyStore = RequireKeyStore();

            var secret = await RequireSecretAsync(logicalGroupKey).ConfigureAwait(false);
            if (secret is null)
                return false;

            try
            {
                var client = new DeviceSyncClient(BaseUrl, ApiKey) { DeviceToken = secret.DeviceToken };
                // The server ack comes first; if it throws, the local position is not moved, so
                // the next poll fetches the same changes again.
                await client.AckMessagesAsync(throughSeq).ConfigureAwait(false);

                // Only moves forward: acknowledging 50 when 80 is stored leaves 80, so an
                // out-of-order ack cannot rewind polling.
                if (throughSeq > secret.LastSeenSeq)
                {
                    secret.LastSeenSeq = throughSeq;
                    await keyStore.StoreGroupSecretAsync(logicalGroupKey, secret).ConfigureAwait(false);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("[Sync] AcknowledgeChangesAsync failed: " + ex.Message);
                return false;
            }
        }

        private static async Task<SyncGroupSecret?> RequireSecretAsync(string logicalGroupKey)
        {
            // Throws when KeyStore is unset rather than returning null, so "no store" and "not in
            // a group" reach callers differently.
            var secret = await RequireKeyStore().LoadGroupSecretAsync(logicalGroupKey).ConfigureAwait(false);
            if (secret is null)
                Logger.Log("[Sync] No local sync group found for '" + logicalGroupKey + "'.");
            return secret;
        }

        private static ISyncKeyStore RequireKeyStore() =>
            KeyStore ?? throw new InvalidOperationException("DeviceSyncService.KeyStore must be set before use (see norraRia.WinUI/MAUI SyncKeyStore).");

        private static void RequireConfigured()
        {
            // An AppId of zero or below counts as unconfigured, the same as an empty BaseUrl or
            // ApiKey.
            if (string.IsNullOrEmpty(BaseUrl) || string.IsNullOrEmpty(ApiKey) || AppId <= 0)
                throw new InvalidOperationException("DeviceSyncService is not configured — set BaseUrl, ApiKey, and AppId first.");
        }

        /// <summary>
        /// Holds the client authorised with the enrolled device's token, the ephemeral pair for the
        /// ECDH step, and the group key to wrap.
        /// </summary>
        private sealed record PendingPairing(DeviceSyncClient Client, EphemeralKeyPair Ephemeral, byte[] GroupKey);
    }
}
