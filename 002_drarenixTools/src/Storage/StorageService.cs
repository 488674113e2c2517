using System;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace drarenix.Tools.Storage;

public static class StorageService
{
    /// <summary>
    /// Cost factor passed to key derivation for new registrations only. Unlock and resume reuse the
    /// salt and count stored locally or returned by the server, so changing this never affects
    /// existing owners.
    /// </summary>
    private const int DefaultKdfIterations = 300000;
    
    public static string BaseUrl { get; set; } = "";
    public static string ApiKey { get; set; } = "";
    public static int AppId { get; set; }
    public static IStorageCredentialStore? CredentialStore { get; set; }

    /// <summary>
    /// Unlocked means a derived encryption key is held in memory. A pending verification does not
    /// count, because the pending keys live in separate fields.
    /// </summary>
    public static bool IsUnlocked => _encryptionKey != null;
    public static bool IsPendingEmailVerification => _pendingOwnerId != null;

    private static string? _ownerId;
    private static byte[]? _encryptionKey;
    private static byte[]? _authKey;
    private static StorageClient? _client;

    /// <summary>
    /// Keys derived during register or unlock wait here until VerifyEmailAsync exchanges the
    /// emailed code for a session. Nothing is persisted and no data call works until then.
    /// </summary>
    private static string? _pendingOwnerId;
    private static byte[]? _pendingSalt;
    private static int _pendingIterations;
    private static byte[]? _pendingEncryptionKey;
    private static byte[]? _pendingAuthKey;

    /// <summary>
    /// Derives fresh keys, registers the owner, then probes login. Success is reported only through
    /// VerificationRequired, the path where login refuses with a 403 "verification_required".
    /// </summary>
    public static async Task<StorageAuthOutcome> RegisterAsync(string ownerId, string passphrase)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        RequireCredentialStore();

        try
        {
            byte[] salt = StorageCryptography.GenerateSalt();
            var (encryptionKey, authKey) = StorageCryptography.DeriveKeys(passphrase, salt, DefaultKdfIterations);
            
            var client = new StorageClient(BaseUrl, ApiKey);
            string saltBase64 = Convert.ToBase64String(salt);
            string authKeyBase64 = Convert.ToBase64String(authKey);

            await client.RegisterOwnerAsync(ownerId, saltBase64, DefaultKdfIterations, authKeyBase64);

            // Email verification is mandatory: login must refuse until storage_verify_email() succeeds.
            // A 403 with this code means register worked and verification is pending; anything else
            // (including a surprise success) aborts, since trusting it would break the invariant.
            try
            {
                // A null result and a returned session both end in Failed. Only the specific 403
                // caught below sets up the pending state.
                var loginBeforeVerify = await client.LoginAsync(ownerId, authKeyBase64);
                Logger.Log(
                    loginBeforeVerify == null
                        ? $"[Storage] RegisterAsync failed: login after registration was rejected."
                        : $"[Storage] RegisterAsync refused: storage_login() returned a session directly instead of requiring email verification — refusing to trust it.",
                    LogLevel.Normal);
                return StorageAuthOutcome.Failed;
            }
            catch (StorageApiException apiEx)
                when (apiEx.StatusCode == System.Net.HttpStatusCode.Forbidden
                      && apiEx.ErrorCode == "verification_required")
            {
                // Keeps the derived keys so the verification step needs no second passphrase entry
                // and no second key derivation.
                SetPendingVerification(ownerId, salt, DefaultKdfIterations, encryptionKey, authKey);
                return StorageAuthOutcome.VerificationRequired;
            }
        }
        catch (Exception ex)
        {
            // Network, registration and unexpected login errors all collapse to Failed; only the
            // message is logged.
            Logger.Log($"[Storage] RegisterAsync failed: {ex.Message}", LogLevel.Normal);
            return StorageAuthOutcome.Failed;
        }
    }

    /// <summary>
    /// Salt and iteration count come from local state when present, otherwise from the server. The
    /// passphrase is then checked by a login probe that must end in verification_required.
    /// </summary>
    public static async Task<StorageAuthOutcome> UnlockAsync(string ownerId, string passphrase)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        var credStore = RequireCredentialStore();

        try
        {
            var client = new StorageClient(BaseUrl, ApiKey);
            
            // First try to see if we have it locally
            var localState = await credStore.LoadOwnerStateAsync(ownerId);
            byte[] salt;
            int iterations;

            // Local state takes priority over the server's salt, so a stale local salt would
            // derive different keys and fail as invalid credentials.
            if (localState != null)
            {
                salt = localState.KdfSalt;
                iterations = localState.KdfIterations;
            }
            else
            {
                var saltResult = await client.GetSaltAsync(ownerId);
                if (saltResult == null)
                {
                    Logger.Log($"[Storage] UnlockAsync failed: ownerId is not registered on the server.", LogLevel.Normal);
                    return StorageAuthOutcome.Failed;
                }
                salt = Convert.FromBase64String(saltResult.KdfSalt);
                iterations = saltResult.KdfIterations;
            }

            // Derivation uses the stored iteration count, not DefaultKdfIterations. This lets
            // owners registered under another count still unlock.
            var (encryptionKey, authKey) = StorageCryptography.DeriveKeys(passphrase, salt, iterations);
            
            // Validate passphrase by requesting a token. Again, a pass-through of the result
            // would skip email verification entirely, so only the explicit refusal counts as success.
            try
            {
                var loginAttempt = await client.LoginAsync(ownerId, Convert.ToBase64String(authKey));
                // A null login result is treated as a rejected passphrase, the same as a 401
                // below.
                if (loginAttempt != null)
                {
                    Logger.Log($"[Storage] UnlockAsync refused: storage_login() returned a session directly instead of requiring email verification — refusing to trust it.", LogLevel.Normal);
                    return StorageAuthOutcome.Failed;
                }
                Logger.Log($"[Storage] UnlockAsync failed: invalid passphrase.", LogLevel.Normal);
                return StorageAuthOutcome.InvalidCredentials;
            }
            catch (StorageApiException apiEx)
                when (apiEx.StatusCode == System.Net.HttpStatusCode.Forbidden
                      && apiEx.ErrorCode == "verification_required")
            {
                SetPendingVerification(ownerId, salt, iterations, encryptionKey, authKey);
                return StorageAuthOutcome.VerificationRequired;
            }
            catch (StorageApiException apiEx) when (apiEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                Logger.Log($"[Storage] UnlockAsync failed: invalid passphrase.", LogLevel.Normal);
                return StorageAuthOutcome.InvalidCredentials;
            }
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] UnlockAsync failed: {ex.Message}", LogLevel.Normal);
            return StorageAuthOutcome.Failed;
        }
    }

    /// <summary>
    /// Restores an unlocked session offline from a persisted token, without contacting the server.
    /// The passphrase is not verified here; a wrong one yields keys that will fail later on decrypt
    /// or relogin.
    /// </summary>
    public static async Task<bool> TryResumeAsync(string ownerId, string passphrase)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        var credStore = RequireCredentialStore();

        try
        {
            var state = await credStore.LoadOwnerStateAsync(ownerId);
            if (state == null || string.IsNullOrEmpty(state.StorageToken))
            {
                return false;
            }

            // A token with no expiry recorded is accepted; only a known expiry at or before now
            // blocks resume.
            if (state.StorageTokenExpiresAt.HasValue && state.StorageTokenExpiresAt.Value <= DateTime.UtcNow)
            {
                return false;
            }

            var (encryptionKey, authKey) = StorageCryptography.DeriveKeys(passphrase, state.KdfSalt, state.KdfIterations);
            
            _ownerId = ownerId;
            _encryptionKey = encryptionKey;
            _authKey = authKey;
            _client = new StorageClient(BaseUrl, ApiKey)
            {
                StorageToken = state.StorageToken
            };

            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] TryResumeAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>
    /// Completes a pending register or unlock. On success it persists the owner state and installs
    /// the session, and only then clears the pending keys.
    /// </summary>
    public static async Task<bool> VerifyEmailAsync(string code)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        var credStore = RequireCredentialStore();

        // All four pending fields must be present; Set and Clear always write them together.
        if (_pendingOwnerId == null || _pendingAuthKey == null || _pendingSalt == null || _pendingEncryptionKey == null)
        {
            Logger.Log($"[Storage] VerifyEmailAsync failed: no pending verification — call RegisterAsync or UnlockAsync first.", LogLevel.Normal);
            return false;
        }

        try
        {
            var client = new StorageClient(BaseUrl, ApiKey);
            var login = await client.VerifyEmailAsync(_pendingOwnerId, code);
            if (login == null)
            {
                Logger.Log($"[Storage] VerifyEmailAsync failed: server did not return a session after verification.", LogLevel.Normal);
                return false;
            }

            await PersistAndUnlockAsync(credStore, client, _pendingOwnerId, _pendingSalt, _pendingIterations,
                _pendingEncryptionKey, _pendingAuthKey, login);
            // Pending state is cleared only after a successful persist. If the exchange or the
            // persist throws, the caller can retry or resend with the same pending keys.
            ClearPendingVerification();
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] VerifyEmailAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    public static async Task<bool> ResendVerificationEmailAsync()
    {
        RequireConfigured();

        // Only the owner id and auth key are needed to ask for a new email; the code expires on
        // the server side.
        if (_pendingOwnerId == null || _pendingAuthKey == null)
        {
            Logger.Log($"[Storage] ResendVerificationEmailAsync failed: no pending verification — call RegisterAsync or UnlockAsync first.", LogLevel.Normal);
            return false;
        }

        try
        {
            var client = new StorageClient(BaseUrl, ApiKey);
            await client.ResendVerificationAsync(_pendingOwnerId, Convert.ToBase64String(_pendingAuthKey));
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] ResendVerificationEmailAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    private static void SetPendingVerification(string ownerId, byte[] salt, int iterations, byte[] encryptionKey, byte[] authKey)
    {
        _pendingOwnerId = ownerId;
        _pendingSalt = salt;
        _pendingIterations = iterations;
        _pendingEncryptionKey = encryptionKey;
        _pendingAuthKey = authKey;
    }

    private static void ClearPendingVerification()
    {
        _pendingOwnerId = null;
        _pendingSalt = null;
        _pendingIterations = 0;
        _pendingEncryptionKey = null;
        _pendingAuthKey = null;
    }

    public static void CancelPendingVerification() => ClearPendingVerification();

    /// <summary>
    /// Clears in-memory keys, session and any pending verification. The persisted token is left on
    /// disk; use LockAsync to remove it too.
    /// </summary>
    public static void Lock()
    {
        _ownerId = null;
        _encryptionKey = null;
        _authKey = null;
        _client = null;
        ClearPendingVerification();
    }

    public static async Task LockAsync()
    {
        // The owner id is captured before Lock nulls it, so the persisted state can still be
        // deleted afterwards.
        var ownerId = _ownerId;
        Lock();
        // The in-memory lock has already happened, so a failed delete only leaves the stored token
        // behind; it is logged, not thrown.
        if (ownerId == null || CredentialStore == null) return;
        try
        {
            await CredentialStore.DeleteOwnerStateAsync(ownerId);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] LockAsync failed to clear persisted session: {ex.Message}", LogLevel.Normal);
        }
    }

    public static async Task<bool> SaveDataAsync(string dataKey, byte[] plaintextPayload, string contentType = "app-data")
    {
        RequireConfigured();
        if (!TryRequireUnlocked(out var client, out var encryptionKey)) return false;

        try
        {
            // The payload is encrypted client-side before upload, so the server only ever sees
            // ciphertext under the passphrase-derived key.
            var ciphertext = Sync.SyncCryptography.Encrypt(encryptionKey!, plaintextPayload);
            var response = await ExecuteWithReloginAsync(client!, c => c.PutItemAsync(dataKey, ciphertext, contentType));
            return response != null;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] SaveDataAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    public static async Task<byte[]?> LoadDataAsync(string dataKey)
    {
        RequireConfigured();
        if (!TryRequireUnlocked(out var client, out var encryptionKey)) return null;

        try
        {
            var response = await ExecuteWithReloginAsync(client!, c => c.GetItemAsync(dataKey));
            // A null response, such as an empty body, yields null, the same result as any failure.
            if (response == null) return null;

            var ciphertextBytes = Convert.FromBase64String(response.Ciphertext);
            return Sync.SyncCryptography.Decrypt(encryptionKey!, ciphertextBytes);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] LoadDataAsync failed: {ex.Message}", LogLevel.Normal);
            return null;
        }
    }

    public static async Task<IReadOnlyList<StorageItemInfo>> ListDataAsync()
    {
        RequireConfigured();
        if (!TryRequireUnlocked(out var client, out _)) return Array.Empty<StorageItemInfo>();

        try
        {
            var response = await ExecuteWithReloginAsync(client!, c => c.ListItemsAsync());
            if (response == null) return Array.Empty<StorageItemInfo>();

            var list = new List<StorageItemInfo>(response.Items.Length);
            foreach (var item in response.Items)
            {
                list.Add(new StorageItemInfo(item.DataKey, item.ContentType, item.SizeBytes, item.Version, item.UpdatedAt));
            }
            return list;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] ListDataAsync failed: {ex.Message}", LogLevel.Normal);
            return Array.Empty<StorageItemInfo>();
        }
    }

    public static async Task<bool> DeleteDataAsync(string dataKey)
    {
        RequireConfigured();
        if (!TryRequireUnlocked(out var client, out _)) return false;

        try
        {
            // The lambda returns true only to fit the generic retry helper; the value is
            // discarded.
            await ExecuteWithReloginAsync(client!, async c => {
                await c.DeleteItemAsync(dataKey);
                return true;
            });
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Storage] DeleteDataAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    private static async Task PersistAndUnlockAsync(IStorageCredentialStore credStore, StorageClient client, string ownerId, byte[] salt, int iterations, byte[] encryptionKey, byte[] authKey, StorageLoginResult login)
    {
        // The state is written before the in-memory fields are set. If storing throws, the service
        // stays locked, the pending state remains and nothing half-unlocked is left.
        await credStore.StoreOwnerStateAsync(ownerId, new StorageOwnerState
        {
            OwnerId = ownerId,
            KdfSalt = salt,
            KdfIterations = iterations,
            StorageToken = login.StorageToken,
            StorageTokenExpiresAt = login.ExpiresAt
        });

        client.StorageToken = login.StorageToken;
        _ownerId = ownerId;
        _encryptionKey = encryptionKey;
        _authKey = authKey;
        _client = client;
    }

    /// <summary>
    /// Runs a call once and, on a 401, logs in again with the held auth key, stores the new token
    /// and retries exactly once. A second 401 propagates.
    /// </summary>
    private static async Task<T?> ExecuteWithReloginAsync<T>(StorageClient client, Func<StorageClient, Task<T>> call)
    {
        try
        {
            return await call(client);
        }
        catch (Exception ex) when (ex.Message.Contains("API Error 401") && _ownerId != null && _authKey != null)
        {
            var loginResult = await client.LoginAsync(_ownerId, Convert.ToBase64String(_authKey));
            // Rethrows the original 401 when relogin gives no session.
            if (loginResult == null) throw;

            client.StorageToken = loginResult.StorageToken;
            
            var credStore = CredentialStore;
            if (credStore != null)
            {
                // The refreshed token is written back only if local state already exists; no new
                // state is created here.
                var state = await credStore.LoadOwnerStateAsync(_ownerId);
                if (state != null)
                {
                    state.StorageToken = loginResult.StorageToken;
                    state.StorageTokenExpiresAt = loginResult.ExpiresAt;
                    await credStore.StoreOwnerStateAsync(_ownerId, state);
                }
            }

            return await call(client);
        }
    }

    private static bool TryRequireUnlocked(out StorageClient? client, out byte[]? encryptionKey)
    {
        if (_client == null || _encryptionKey == null)
        {
            Logger.Log($"[Storage] Not unlocked — call RegisterAsync or UnlockAsync first.", LogLevel.Normal);
            client = null;
            encryptionKey = null;
            return false;
        }
        client = _client;
        encryptionKey = _encryptionKey;
        return true;
    }

    private static IStorageCredentialStore RequireCredentialStore()
    {
        // Register, unlock, resume and verify need persistence; they throw rather than run without
        // it.
        return CredentialStore ?? throw new InvalidOperationException("StorageService.CredentialStore must be set before use (see norraRia.WinUI/MAUI StorageCredentialStore).");
    }

    /// <summary>
    /// An AppId of zero or less counts as unconfigured, as do an empty URL and an empty key.
    /// </summary>
    private static void RequireConfigured()
    {
        if (string.IsNullOrEmpty(BaseUrl) || string.IsNullOrEmpty(ApiKey) || AppId <= 0)
        {
            throw new InvalidOperationException("StorageService is not configured — set BaseUrl, ApiKey, and AppId first.");
        }
    }
}
