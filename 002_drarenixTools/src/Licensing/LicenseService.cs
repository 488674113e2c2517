/*
 * Keeps process-wide license state for the host app. It activates a key for this device and, on
 * each check, decides whether the cached result still holds or the server must be asked. It also
 * deactivates, claims from the store, recovers and issues portable keys. Persisted state is loaded
 * lazily from Store into _state; every operation that reads or writes _state runs under the single
 * _gate semaphore, and EnsureValidAsync shares one running check among concurrent callers. Server
 * results flow through ApplyServerStatus and PublishInfo into CurrentLicense, and SetState updates
 * State and raises StateChanged.
 */
using System.Net;

using drarenix.Tools.Sync;

namespace drarenix.Tools.Licensing;

public static class LicenseService
{
    /// <summary>
    /// Serializes every operation that loads, changes or clears _state; store and network calls
    /// happen while it is held.
    /// </summary>
    private static readonly SemaphoreSlim _gate = new(1, 1);
    private static readonly object _inFlightLock = new();
    private static LicenseState? _state;
    /// <summary>
    /// Set once a load has been attempted, even a failed one, so a failed load is not retried; only
    /// ResetForTests clears it.
    /// </summary>
    private static bool _stateLoaded;
    /// <summary>
    /// The running EnsureValidAsync check, shared by concurrent callers and cleared by its own
    /// continuation when it finishes.
    /// </summary>
    private static Task<LicenseCheckState>? _inFlight;

    // endpoint HTTP seam for tests — NEVER use in application code
    internal static Func<string, string, Task<LicenseStatusResult>>? ValidateOverride;
    internal static Func<string, string, string, Task<LicenseStatusResult>>? ActivateOverride;

    // Identity (host app sets these)
    public static int AppId { get; set; }
    public static string BaseUrl { get; set; } = "";
    public static string ApiKey { get; set; } = "";
    /// <summary>
    /// Sent on activation and used as the fallback name when issuing a portable key.
    /// </summary>
    public static string DeviceName { get; set; } = Environment.MachineName;

    // Persistence (host app wires a platform implementation)
    public static ILicenseStore? Store { get; set; }

    // Policy knobs
    public static TimeSpan RevalidationInterval { get; set; } = TimeSpan.FromDays(3);
    public static TimeSpan OfflineGracePeriod { get; set; } = TimeSpan.FromDays(14);
    public static TimeSpan ClockSkewTolerance { get; set; } = TimeSpan.FromHours(24);
    public static TimeProvider Clock { get; set; } = TimeProvider.System;

    // Observable state
    public static LicenseCheckState State { get; private set; } = LicenseCheckState.Unlicensed;
    /// <summary>
    /// OfflineGrace counts as licensed, so features stay available while the server cannot be
    /// reached within the grace period.
    /// </summary>
    public static bool IsLicensed => State is LicenseCheckState.Valid or LicenseCheckState.OfflineGrace;
    public static LicenseInfo? CurrentLicense { get; private set; }
    /// <summary>
    /// Raised only when State actually changes; SetState logs and swallows exceptions from
    /// handlers.
    /// </summary>
    public static event Action<LicenseCheckState>? StateChanged;

    /// <summary>
    /// Case-insensitive match on the add-on id; false while no license is published.
    /// </summary>
    public static bool HasAddon(string addonId) =>
        CurrentLicense?.AddonIds.Contains(addonId, StringComparer.OrdinalIgnoreCase) == true;

    /// <summary>
    /// Restores runtime state and policy defaults but keeps BaseUrl, ApiKey, AppId, DeviceName,
    /// Store and any StateChanged subscribers.
    /// </summary>
    internal static void ResetForTests()
    {
        _state = null;
        _stateLoaded = false;
        _inFlight = null;
        State = LicenseCheckState.Unlicensed;
        CurrentLicense = null;
        ValidateOverride = null;
        ActivateOverride = null;
        Clock = TimeProvider.System;
        RevalidationInterval = TimeSpan.FromDays(3);
        OfflineGracePeriod = TimeSpan.FromDays(14);
        ClockSkewTolerance = TimeSpan.FromHours(24);
    }

    public static async Task<LicenseActivationOutcome> ActivateAsync(string licenseKey)
    {
        RequireConfigured();
        var store = RequireStore();
        await InstallTokenProvider.EnsureAsync();

        licenseKey = (licenseKey ?? "").Trim();
        // A blank or null key returns InvalidKey without taking the gate or contacting the server.
        if (licenseKey.Length == 0) return LicenseActivationOutcome.InvalidKey;

        await _gate.WaitAsync();
        try
        {
            if (!_stateLoaded)
            {
                // Loading first lets a repeat activation reuse the persisted device id; a load
                // failure is logged and treated as having no state.
                try { _state = await store.LoadAsync(); }
                catch (Exception ex)
                {
                    Logger.Log($"[License] Failed to load persisted state before activation: {ex.Message}", LogLevel.Normal);
                    _state = null;
                }
                _stateLoaded = true;
            }

            // Keeping the stored device id means activating again presents the same device to the
            // server; a new id is generated only when nothing was stored.
            var deviceId = _state?.DeviceId ?? SyncCryptography.GenerateDeviceId();

            LicenseStatusResult? result;
            try
            {
                result = await CallActivateAsync(licenseKey, deviceId, DeviceName);
            }
            catch (LicenseApiException ex)
            {
                Logger.Log($"[License] ActivateAsync rejected: {ex.Message}", LogLevel.Normal);
                // Known server error codes map to specific outcomes; any other code, or none,
                // becomes Failed.
                return ex.ErrorCode switch
                {
                    "license_not_found" => LicenseActivationOutcome.InvalidKey,
                    "no_free_device_slots" => LicenseActivationOutcome.NoSlotsAvailable,
                    "license_expired" => LicenseActivationOutcome.Expired,
                    _ => LicenseActivationOutcome.Failed
                };
            }
            catch (Exception ex)
            {
                Logger.Log($"[License] ActivateAsync failed: {ex.Message}", LogLevel.Normal);
                return LicenseActivationOutcome.Failed;
            }

            // A successful HTTP reply still counts as a failure unless it reports Valid.
            if (result is null || !result.Valid)
            {
                Logger.Log("[License] ActivateAsync failed: server did not confirm the activation.", LogLevel.Normal);
                return LicenseActivationOutcome.Failed;
            }

            // The new state replaces any earlier state entirely and keeps only the device id.
            var newState = new LicenseState { LicenseKey = licenseKey, DeviceId = deviceId };
            ApplyServerStatus(newState, result);

            _state = newState;
            _stateLoaded = true;
            // This save is not wrapped like SaveQuietAsync, so a store failure propagates to the
            // caller after _state already holds the new license.
            await store.SaveAsync(newState);
            SetState(LicenseCheckState.Valid);

            Logger.Log("[License] Activated.", LogLevel.Normal);
            return LicenseActivationOutcome.Activated;
        }
        finally
        {
            _gate.Release();
        }
    }

    public static Task<LicenseCheckState> EnsureValidAsync(bool forceOnline = false)
    {
        // Configuration and Store are checked before the task is created, so misuse throws from
        // this call itself.
        RequireConfigured();
        RequireStore();
        lock (_inFlightLock)
        {
            // While a check is running, every caller gets the same task, so a call with
            // forceOnline true can join a check started without it. The continuation clears
            // _inFlight under the lock and rethrows any failure through GetResult, so the next
            // call starts a fresh check.
            _inFlight ??= RunEnsureAsync(forceOnline).ContinueWith(t =>
            {
                lock (_inFlightLock) { _inFlight = null; }
                return t.GetAwaiter().GetResult();
            });
            return _inFlight;
        }
    }

    private static async Task<LicenseCheckState> RunEnsureAsync(bool forceOnline)
    {
        var store = RequireStore();

        await _gate.WaitAsync();
        try
        {
            // Lazily load persisted state exactly once.
            if (!_stateLoaded)
            {
                try { _state = await store.LoadAsync(); }
                catch (Exception ex)
                {
                    Logger.Log($"[License] Failed to load persisted state: {ex.Message}", LogLevel.Normal);
                    _state = null;
                }
                _stateLoaded = true;
            }

            // Time comes from the replaceable Clock; the policy weighs it against the stored state
            // using RevalidationInterval and ClockSkewTolerance.
            var nowUtc = Clock.GetUtcNow().UtcDateTime;
            var decision = LicensePolicy.EvaluateCache(_state, nowUtc, RevalidationInterval, ClockSkewTolerance);

            if (decision == CacheDecision.NoState)
            {
                SetState(LicenseCheckState.Unlicensed);
                return State;
            }

            // A cached valid result is used without a network call unless forceOnline is set;
            // every other decision, and any forced check, goes to the server.
            if (decision == CacheDecision.UseCachedValid && !forceOnline)
            {
                PublishInfo(_state!);
                SetState(LicenseCheckState.Valid);
                return State;
            }

            // An expired-subscription decision still asks the server, but if the server cannot be
            // reached the result is Expired rather than offline grace.
            return await ValidateOnlineAsync(store, _state!, nowUtc,
                subscriptionExpired: decision == CacheDecision.ExpiredSubscription);
        }
        finally
        {
            _gate.Release();
        }
    }

    private static async Task<LicenseCheckState> ValidateOnlineAsync(
        ILicenseStore store, LicenseState state, DateTime nowUtc, bool subscriptionExpired)
    {
        await InstallTokenProvider.EnsureAsync();

        LicenseStatusResult? result;
        try
        {
            result = await CallValidateAsync(state.LicenseKey, state.DeviceId);
        }
        catch (LicenseApiException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
        {
            // Stale install token — refresh once, retry once.
            InstallTokenProvider.Invalidate();
            // Only a 401 triggers the token refresh, and the retry happens once; a second failure
            // of any kind falls back to the offline path.
            await InstallTokenProvider.EnsureAsync();
            try
            {
                result = await CallValidateAsync(state.LicenseKey, state.DeviceId);
            }
            catch (Exception retryEx)
            {
                Logger.Log($"[License] Validation retry after install-token refresh failed: {retryEx.Message}", LogLevel.Normal);
                return FinishOffline(state, nowUtc, subscriptionExpired);
            }
        }
        catch (Exception ex)
        {
            // Any other exception, including timeouts and other API errors, is treated as being
            // offline rather than as a rejection.
            Logger.Log($"[License] Validation failed (network): {ex.Message}", LogLevel.Normal);
            return FinishOffline(state, nowUtc, subscriptionExpired);
        }

        // An empty reply is handled as offline too, so the cached data and grace rules apply.
        if (result is null)
        {
            Logger.Log("[License] Validation returned an empty response.", LogLevel.Normal);
            return FinishOffline(state, nowUtc, subscriptionExpired);
        }

        if (result.Valid)
        {
            // The server's details overwrite the cached state, and the save is best-effort, so a
            // store failure does not change the Valid result.
            ApplyServerStatus(state, result);
            await SaveQuietAsync(store, state);
            SetState(LicenseCheckState.Valid);
            return State;
        }

        switch (result.Reason)
        {
            // The key exists but this device is not active; one automatic re-activation with the
            // same device id is attempted.
            case "not_activated":
                return await TryReactivateAsync(store, state);

            case "license_expired":
                // Expired keeps the stored state and publishes its details, unlike the rejection
                // below.
                PublishInfo(state);
                SetState(LicenseCheckState.Expired);
                return State;

            case "license_not_found":
            case "license_revoked":
            default:
                // Server definitively rejected: clear state and the local copy.
                Logger.Log($"[License] Server rejected the license ({result.Reason ?? "unknown"}) — clearing stored state.", LogLevel.Normal);
                // Any other reason, including an unknown or null one, is treated as final. _state
                // becomes null while _stateLoaded stays true, so later checks see no state without
                // reloading the store.
                await ClearQuietAsync(store);
                _state = null;
                SetState(LicenseCheckState.Revoked);
                return State;
        }
    }

    private static async Task<LicenseCheckState> TryReactivateAsync(ILicenseStore store, LicenseState state)
    {
        try
        {
            var result = await CallActivateAsync(state.LicenseKey, state.DeviceId, DeviceName);
            if (result is not null && result.Valid)
            {
                ApplyServerStatus(state, result);
                await SaveQuietAsync(store, state);
                SetState(LicenseCheckState.Valid);
                Logger.Log("[License] Device slot was freed remotely; re-activation succeeded.", LogLevel.Normal);
                return State;
            }
        }
        catch (Exception ex)
        {
            Logger.Log($"[License] Automatic re-activation failed: {ex.Message}", LogLevel.Normal);
        }

        // Reached when re-activation was refused, returned nothing or threw. State becomes Revoked
        // and SetState drops CurrentLicense, but the stored and cached license is left in place.
        SetState(LicenseCheckState.Revoked);
        return State;
    }

    private static LicenseCheckState FinishOffline(LicenseState state, DateTime nowUtc, bool subscriptionExpired)
    {
        // An expired subscription reports Expired without considering grace.
        if (subscriptionExpired)
        {
            PublishInfo(state);
            SetState(LicenseCheckState.Expired);
            return State;
        }

        // The policy picks the offline result from the cached state, OfflineGracePeriod and
        // ClockSkewTolerance. The cached details are published for any result, though SetState
        // clears them again for Unlicensed or Revoked.
        var offline = LicensePolicy.AfterNetworkFailure(state, nowUtc, OfflineGracePeriod, ClockSkewTolerance);
        PublishInfo(state);
        SetState(offline);
        return State;
    }

    public static async Task<bool> DeactivateAsync()
    {
        RequireConfigured();
        var store = RequireStore();
        await InstallTokenProvider.EnsureAsync();

        await _gate.WaitAsync();
        try
        {
            if (!_stateLoaded)
            {
                try { _state = await store.LoadAsync(); }
                catch (Exception ex)
                {
                    Logger.Log($"[License] Failed to load persisted state before deactivation: {ex.Message}", LogLevel.Normal);
                    _state = null;
                }
                _stateLoaded = true;
            }

            // With nothing stored there is nothing to release, so the call succeeds without
            // contacting the server.
            if (_state is null) return true;

            try
            {
                var client = new LicenseClient(BaseUrl, ApiKey);
                await client.DeactivateAsync(_state.LicenseKey, _state.DeviceId);
            }
            catch (LicenseApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                // server has no such activation, effectively a success
            }
            catch (Exception ex)
            {
                // Any other failure keeps the local license, so the device stays activated and the
                // call can be retried.
                Logger.Log($"[License] DeactivateAsync failed: {ex.Message}", LogLevel.Normal);
                return false;
            }

            // Local state is cleared only after the server released the activation or reported
            // that none existed.
            await ClearQuietAsync(store);
            _state = null;
            SetState(LicenseCheckState.Unlicensed);
            Logger.Log("[License] Device deactivated.", LogLevel.Normal);
            return true;
        }
        finally
        {
            _gate.Release();
        }
    }

    public static async Task<StoreClaimResult> ClaimFromStoreAsync(string email)
    {
        RequireConfigured();
        email = (email ?? "").Trim();
        // A blank email fails without any network call.
        if (email.Length == 0) return new StoreClaimResult(StoreClaimOutcome.Failed, null);

        await InstallTokenProvider.EnsureAsync();
        try
        {
            var result = await new LicenseClient(BaseUrl, ApiKey).ClaimFromStoreAsync(email);
            if (result is null || string.IsNullOrWhiteSpace(result.LicenseKey))
                return new StoreClaimResult(StoreClaimOutcome.Failed, null);
            // A returned key does not complete the claim; the outcome tells the caller that
            // ConfirmStoreClaimAsync with the code is still needed.
            return new StoreClaimResult(StoreClaimOutcome.VerificationRequired, result.LicenseKey);
        }
        catch (LicenseApiException ex) when (ex.ErrorCode == "already_claimed")
        {
            return new StoreClaimResult(StoreClaimOutcome.AlreadyClaimed, null);
        }
        catch (Exception ex)
        {
            Logger.Log($"[License] ClaimFromStoreAsync failed: {ex.Message}", LogLevel.Normal);
            return new StoreClaimResult(StoreClaimOutcome.Failed, null);
        }
    }

    public static async Task<bool> ConfirmStoreClaimAsync(string email, string code)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        try
        {
            // Success only means the call did not throw; nothing is stored locally here.
            await new LicenseClient(BaseUrl, ApiKey).ConfirmClaimFromStoreAsync(email, code);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[License] ConfirmStoreClaimAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>
    /// Requests a portable license key for the given paired device, based on the current
    /// license key. Null when unlicensed or on any failure.
    /// </summary>
    public static async Task<string?> TryIssuePortableLicenseKeyAsync(string pairedDeviceId, string deviceName)
    {
        RequireConfigured();
        var store = RequireStore();

        await InstallTokenProvider.EnsureAsync();
        await _gate.WaitAsync();
        try
        {
            if (!_stateLoaded)
            {
                try { _state = await store.LoadAsync(); }
                catch (Exception ex)
                {
                    Logger.Log($"[License] Failed to load persisted state before portable issue: {ex.Message}", LogLevel.Normal);
                    _state = null;
                }
                _stateLoaded = true;
            }

            // Here "unlicensed" means no stored key; the published State is not consulted.
            if (_state is null || string.IsNullOrWhiteSpace(_state.LicenseKey)) return null;

            try
            {
                var client = new LicenseClient(BaseUrl, ApiKey);
                var issued = await client.GeneratePortableKeyAsync(
                    _state.LicenseKey,
                    pairedDeviceId,
                    string.IsNullOrWhiteSpace(deviceName) ? DeviceName : deviceName,
                    AppId);
                // The reply may carry the key in LicenseKey or Key, and a non-blank LicenseKey
                // wins. Example: LicenseKey " " and Key " ABC " returns "ABC" after trimming.
                var key = !string.IsNullOrWhiteSpace(issued?.LicenseKey) ? issued!.LicenseKey : issued?.Key;
                return string.IsNullOrWhiteSpace(key) ? null : key.Trim();
            }
            catch (Exception ex)
            {
                Logger.Log($"[License] Portable license issue failed: {ex.Message}", LogLevel.Normal);
                return null;
            }
        }
        finally
        {
            _gate.Release();
        }
    }

    public static async Task<bool> ForgetCurrentPortableLicenseAsync()
    {
        // Needs only Store, not BaseUrl, ApiKey or AppId, because no server call is made.
        var store = RequireStore();

        await _gate.WaitAsync();
        try
        {
            if (!_stateLoaded)
            {
                try { _state = await store.LoadAsync(); }
                catch (Exception ex)
                {
                    Logger.Log($"[License] Failed to load persisted state before portable clear: {ex.Message}", LogLevel.Normal);
                    _state = null;
                }
                _stateLoaded = true;
            }

            // A missing or non-portable license is left alone and still reports success.
            if (_state is null || !IsPortable(_state)) return true;
            await ClearQuietAsync(store);
            _state = null;
            SetState(LicenseCheckState.Unlicensed);
            Logger.Log("[License] Portable license cleared locally after manager revoke.", LogLevel.Normal);
            return true;
        }
        finally
        {
            _gate.Release();
        }
    }

    public static async Task<bool> RequestRecoveryAsync(string email)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        try
        {
            var client = new LicenseClient(BaseUrl, ApiKey);
            await client.RequestRecoveryAsync(email);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[License] RequestRecoveryAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    public static async Task<RecoveredLicense[]?> ConfirmRecoveryAsync(string email, string code)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync();
        try
        {
            var client = new LicenseClient(BaseUrl, ApiKey);
            // Null means the call failed; otherwise the array is passed through as the client
            // returned it.
            return await client.ConfirmRecoveryAsync(email, code);
        }
        catch (Exception ex)
        {
            Logger.Log($"[License] ConfirmRecoveryAsync failed: {ex.Message}", LogLevel.Normal);
            return null;
        }
    }

    // --- seams & helpers ---

    private static Task<LicenseStatusResult> CallValidateAsync(string licenseKey, string deviceId)
    {
        if (ValidateOverride is not null) return ValidateOverride(licenseKey, deviceId);
        // A new LicenseClient is built on every call from the current BaseUrl and ApiKey, so
        // changes to them apply to the next request.
        return new LicenseClient(BaseUrl, ApiKey).ValidateAsync(licenseKey, deviceId);
    }

    private static Task<LicenseStatusResult> CallActivateAsync(string licenseKey, string deviceId, string deviceName)
    {
        if (ActivateOverride is not null) return ActivateOverride(licenseKey, deviceId, deviceName);
        return new LicenseClient(BaseUrl, ApiKey).ActivateAsync(licenseKey, deviceId, deviceName);
    }

    private static void ApplyServerStatus(LicenseState state, LicenseStatusResult result)
    {
        state.LicenseType = result.LicenseType;
        state.Status = result.Status;
        // Stored in UTC; null when the server sends no expiry.
        state.ExpiresAtUtc = result.ExpiresAt?.ToUniversalTime();
        state.AddonIds = result.AddonIds;
        state.SlotsTotal = result.TotalSlots;
        state.SlotsUsed = result.UsedSlots;
        // The validation time comes from the local Clock, not the server, so it is on the same
        // clock as nowUtc in RunEnsureAsync.
        state.LastValidatedUtc = Clock.GetUtcNow().UtcDateTime;
        PublishInfo(state);
    }

    private static void PublishInfo(LicenseState state)
    {
        // A new LicenseInfo is assigned on each call instead of the previous one being changed.
        CurrentLicense = new LicenseInfo(
            state.LicenseType,
            state.ExpiresAtUtc,
            state.Status,
            state.AddonIds,
            state.SlotsTotal,
            state.SlotsUsed,
            state.LastValidatedUtc);
    }

    private static bool IsPortable(LicenseState state)
    {
        // Example: LicenseType "Portable" matches by type, and type "standard" with the add-on
        // "pro-portable" matches by add-on.
        return string.Equals(state.LicenseType, "portable", StringComparison.OrdinalIgnoreCase)
               || state.AddonIds.Any(addon => addon.Contains("portable", StringComparison.OrdinalIgnoreCase));
    }

    private static void SetState(LicenseCheckState next)
    {
        // License details are cleared for these states even when State does not change, so a
        // repeated rejection still drops them.
        if (next is LicenseCheckState.Unlicensed or LicenseCheckState.Revoked) CurrentLicense = null;
        // No event is raised when the state is unchanged.
        if (State == next) return;
        State = next;
        try { StateChanged?.Invoke(next); }
        catch (Exception ex) { Logger.Log($"[License] StateChanged handler threw: {ex.Message}", LogLevel.Normal); }
    }

    private static async Task SaveQuietAsync(ILicenseStore store, LicenseState state)
    {
        // Failures are logged and ignored; the in-memory state stays as updated.
        try { await store.SaveAsync(state); }
        catch (Exception ex) { Logger.Log($"[License] Failed to persist state: {ex.Message}", LogLevel.Normal); }
    }

    private static async Task ClearQuietAsync(ILicenseStore store)
    {
        try { await store.ClearAsync(); }
        catch (Exception ex) { Logger.Log($"[License] Failed to clear persisted state: {ex.Message}", LogLevel.Normal); }
    }

    private static ILicenseStore RequireStore() =>
        Store ?? throw new InvalidOperationException("LicenseService.Store must be set before use (see norraRia.WinUI/WPF/MAUI LicenseStore).");

    private static void RequireConfigured()
    {
        // AppId must be positive, and the string checks use IsNullOrEmpty, so values made only of
        // whitespace pass.
        if (string.IsNullOrEmpty(BaseUrl) || string.IsNullOrEmpty(ApiKey) || AppId <= 0)
            throw new InvalidOperationException("LicenseService is not configured — set BaseUrl, ApiKey, and AppId first.");
    }
}
