using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using drarenix.Tools.Licensing;

namespace drarenix.Tools.Consumables
{
/// <summary>
/// Static, process-wide state with no locking: concurrent calls can interleave reads and writes of
/// the cached state.
/// </summary>
public static class ConsumableService
{
    public static string BaseUrl { get; set; } = "";
    public static string ApiKey { get; set; } = "";
    public static int AppId { get; set; }

    /// <summary>The per-app state file backend — must be assigned at startup (see
    /// the per-platform ConsumableStore). Methods that need it throw
    /// InvalidOperationException when this is missing.</summary>
    public static IConsumableStore? Store { get; set; }

    /// <summary>
    /// Null means either not activated or not yet loaded; _stateLoaded tells the two apart.
    /// </summary>
    private static ConsumableState? _state;
    /// <summary>
    /// Set once the store has been read, or state was set or cleared directly, so the store is read
    /// at most once unless ResetForTests runs.
    /// </summary>
    private static bool _stateLoaded;

    // Test seams — see ResetForTests. Null in production, where the real
    // HTTP client below is used instead.
    internal static Func<string, Task<ConsumableBalanceResult?>>? BalanceOverride;
    internal static Func<string, string, int, string, string, Task<ConsumableSpendResult?>>? SpendOverride;

    /// <summary>True once an account key has been activated on this install and
    /// hasn't since been revoked.</summary>
    public static bool IsActivated => _state != null;

    /// <summary>Fires whenever the cached balance state changes (activation,
    /// any server refresh, or a spend) — the host UI should subscribe once at
    /// startup to keep any shown balance fresh without polling.</summary>
    public static event Action? BalancesChanged;

    /// <summary>
    /// Clears the cached state and both overrides so the next call reloads from the store and uses
    /// the real HTTP client.
    /// </summary>
    internal static void ResetForTests()
    {
        _state = null;
        _stateLoaded = false;
        BalanceOverride = null;
        SpendOverride = null;
    }

    /// <summary>Validates accountKey against the server, fetches its initial
    /// consumable balances with it, and persists both locally. Returns true on
    /// success; false on an empty or unrecognized key or a network failure
    /// (nothing is persisted in either case). First-time activation only — no
    /// cached state is needed to call this.</summary>
    public static async Task<bool> ActivateAsync(string accountKey)
    {
        RequireConfigured();
        var store = RequireStore();
        // Runs before the empty-key check, so even an empty key still goes through the
        // install-token handshake.
        await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
        accountKey = (accountKey ?? "").Trim();
        if (accountKey.Length == 0)
            return false;

        try
        {
            var result = await CallBalanceAsync(accountKey).ConfigureAwait(false);
            if (result == null)
            {
                Logger.Log("[Consumables] ActivateAsync failed: server returned no data.", LogLevel.Normal);
                return false;
            }

            // Balances are applied to a new object and only then published to _state, so a failed
            // call leaves any earlier state untouched.
            var state = new ConsumableState { AccountKey = accountKey };
            ApplyBalances(state, result);
            // Unlike the refresh path, a save failure here is caught below and reported as false,
            // before _state is replaced.
            await store.SaveAsync(state).ConfigureAwait(false);
            _state = state;
            _stateLoaded = true;
            RaiseBalancesChanged();
            Logger.Log("[Consumables] Activated.", LogLevel.Normal);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] ActivateAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>Current cached balance of a given consumable type, or null if
    /// not activated or the type isn't known. Reads the store once per process
    /// lifetime — safe to call from any startup path, and returns whatever the
    /// last successful refresh observed.</summary>
    public static async Task<ConsumableBalanceSnapshot?> GetCachedBalanceAsync(string typeKey)
    {
        await EnsureLoadedAsync().ConfigureAwait(false);
        return _state != null && _state.Balances.TryGetValue(typeKey, out var snapshot) ? snapshot : null;
    }

    /// <summary>Full cached balance map (typeKey -> snapshot). Empty if not
    /// activated.</summary>
    public static async Task<IReadOnlyDictionary<string, ConsumableBalanceSnapshot>> GetCachedBalancesAsync()
    {
        await EnsureLoadedAsync().ConfigureAwait(false);
        return _state?.Balances ?? new Dictionary<string, ConsumableBalanceSnapshot>();
    }

    /// <summary>Fetches the latest balances from the server and updates the
    /// cache immediately — for when up-to-date data is actually needed. Falls
    /// back to whatever stale cache exists on any failure (offline, server
    /// error) rather than returning empty. A 404 (account key no longer
    /// recognized) automatically clears local consumable state.</summary>
    public static async Task<IReadOnlyDictionary<string, ConsumableBalanceSnapshot>> RefreshBalancesAsync()
    {
        // Throws when not configured; only failures after this point fall back to the cache.
        RequireConfigured();
        await EnsureLoadedAsync().ConfigureAwait(false);
        if (_state == null)
            return new Dictionary<string, ConsumableBalanceSnapshot>();

        await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
        try
        {
            var result = await CallBalanceAsync(_state.AccountKey).ConfigureAwait(false);
            if (result != null)
            {
                ApplyBalances(_state, result);
                await SaveQuietAsync(_state).ConfigureAwait(false);
                RaiseBalancesChanged();
            }
        }
        catch (ConsumableApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            Logger.Log("[Consumables] Account key no longer recognized by the server — clearing stored state.", LogLevel.Normal);
            await ClearQuietAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] RefreshBalancesAsync failed: {ex.Message}", LogLevel.Normal);
        }

        // Re-reads _state because the 404 branch may have nulled it, giving an empty map.
        return _state?.Balances ?? new Dictionary<string, ConsumableBalanceSnapshot>();
    }

    /// <summary>Spends `amount` units of a consumable. Insufficient balance,
    /// an unrecognized account key and network failures are returned as an
    /// outcome rather than thrown.</summary>
    public static async Task<ConsumableSpendOutcome> SpendAsync(string typeKey, int amount, string reason = "")
    {
        RequireConfigured();
        var store = RequireStore();
        // Zero is allowed through to the server; only negative amounts are rejected locally.
        if (amount < 0)
            return ConsumableSpendOutcome.Failed;
        await EnsureLoadedAsync().ConfigureAwait(false);
        if (_state == null)
        {
            Logger.Log($"[Consumables] SpendAsync failed: {typeKey} not activated on this install.", LogLevel.Normal);
            return ConsumableSpendOutcome.Failed;
        }

        await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
        // A fresh key on every call, so a retry by the caller counts as a new spend, not a replay.
        var idempotencyKey = Guid.NewGuid().ToString();
        try
        {
            var result = await CallSpendAsync(_state.AccountKey, typeKey, amount, idempotencyKey, reason).ConfigureAwait(false);
            if (result == null)
                return ConsumableSpendOutcome.Failed;
            // Updates only this type from the spend reply; other cached balances stay as they
            // were.
            UpdateSingleBalance(typeKey, result.Balance);
            return ConsumableSpendOutcome.Spent;
        }
        catch (ConsumableApiException ex) when (ex.StatusCode == HttpStatusCode.PaymentRequired)
        {
            try
            {
                // Re-fetches the full balance map so the cache shows the server's view after a
                // refusal.
                var refreshed = await CallBalanceAsync(_state.AccountKey).ConfigureAwait(false);
                if (refreshed != null)
                {
                    ApplyBalances(_state, refreshed);
                    await SaveQuietAsync(_state).ConfigureAwait(false);
                    RaiseBalancesChanged();
                }
            }
            catch
            {
                // best-effort only — InsufficientBalance is already the right answer either way
            }
            return ConsumableSpendOutcome.InsufficientBalance;
        }
        catch (ConsumableApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            Logger.Log("[Consumables] SpendAsync failed: account key no longer recognized by the server.", LogLevel.Normal);
            return ConsumableSpendOutcome.UnknownType;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] SpendAsync failed: {ex.Message}", LogLevel.Normal);
            return ConsumableSpendOutcome.Failed;
        }
    }

    // ---------------------------------------------------------------------
    // Account-key recovery by email — wraps ConsumableClient with the same
    // InstallTokenProvider handshake as everything above. These do NOT touch
    // _state or the activation flow: ActivateAsync still runs unchanged
    // afterwards with whatever key the user chooses/types.
    // ---------------------------------------------------------------------

    public static async Task<bool> RequestRecoveryAsync(string email)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
        try
        {
            await new ConsumableClient(BaseUrl, ApiKey).RequestRecoveryAsync(email).ConfigureAwait(false);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] RequestRecoveryAsync failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>Returns the user's consumable accounts on a verified code, or
    /// null on any failure.</summary>
    public static async Task<RecoveredConsumableAccount[]?> ConfirmRecoveryAsync(string email, string code)
    {
        RequireConfigured();
        await InstallTokenProvider.EnsureAsync().ConfigureAwait(false);
        try
        {
            return await new ConsumableClient(BaseUrl, ApiKey).ConfirmRecoveryAsync(email, code).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] ConfirmRecoveryAsync failed: {ex.Message}", LogLevel.Normal);
            return null;
        }
    }

    /// <summary>Clears local consumable state only.</summary>
    public static Task DeactivateAsync() => ClearQuietAsync();

    /// <summary>
    /// A load failure is logged and treated as not activated, and it is not retried for the rest of
    /// the process.
    /// </summary>
    private static async Task EnsureLoadedAsync()
    {
        if (_stateLoaded)
            return;
        var store = RequireStore();
        try
        {
            _state = await store.LoadAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] Failed to load persisted state: {ex.Message}", LogLevel.Normal);
            _state = null;
        }
        _stateLoaded = true;
    }

    private static Task<ConsumableBalanceResult?> CallBalanceAsync(string accountKey)
    {
        if (BalanceOverride != null)
            return BalanceOverride(accountKey);
        return new ConsumableClient(BaseUrl, ApiKey).GetBalanceAsync(accountKey);
    }

    private static Task<ConsumableSpendResult?> CallSpendAsync(string accountKey, string typeKey, int amount, string idempotencyKey, string reason)
    {
        if (SpendOverride != null)
            return SpendOverride(accountKey, typeKey, amount, idempotencyKey, reason);
        return new ConsumableClient(BaseUrl, ApiKey).SpendAsync(accountKey, typeKey, amount, idempotencyKey, reason);
    }

    /// <summary>Rebuilds the whole cached balance map from a fresh server response
    /// (activation, refresh — anything authoritative, not just a single spend).</summary>
    private static void ApplyBalances(ConsumableState state, ConsumableBalanceResult result)
    {
        // Clears the map first, so types missing from the server reply drop out of the cache.
        state.Balances.Clear();
        foreach (var entry in result.Balances)
        {
            state.Balances[entry.TypeKey] = new ConsumableBalanceSnapshot
            {
                DisplayName = entry.DisplayName,
                UnitLabel = entry.UnitLabel,
                Balance = entry.Balance
            };
        }
        state.LastRefreshedUtc = DateTime.UtcNow;
    }

    /// <summary>
    /// A type not seen before gets a snapshot with empty DisplayName and UnitLabel until the next
    /// full refresh.
    /// </summary>
    private static void UpdateSingleBalance(string typeKey, int balance)
    {
        if (_state == null)
            return;
        if (_state.Balances.TryGetValue(typeKey, out var snapshot))
            snapshot.Balance = balance;
        else
            _state.Balances[typeKey] = new ConsumableBalanceSnapshot { Balance = balance };
        // Fire-and-forget: the event is raised before the save completes, and save errors are only
        // logged.
        _ = SaveQuietAsync(_state);
        RaiseBalancesChanged();
    }

    private static void RaiseBalancesChanged()
    {
        // A throwing handler is logged and never propagates into the spend or refresh that raised
        // it.
        try { BalancesChanged?.Invoke(); }
        catch (Exception ex) { Logger.Log($"[Consumables] BalancesChanged handler threw: {ex.Message}", LogLevel.Normal); }
    }

    /// <summary>
    /// Uses the Store property, not RequireStore, so a missing store quietly skips persistence.
    /// </summary>
    private static async Task SaveQuietAsync(ConsumableState state)
    {
        if (Store == null)
            return;
        try
        {
            await Store.SaveAsync(state).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] Failed to persist state: {ex.Message}", LogLevel.Normal);
        }
    }

    private static async Task ClearQuietAsync()
    {
        // The in-memory state is cleared even if clearing the store fails, so this process treats
        // the install as deactivated.
        _state = null;
        // Marked as loaded so a later read does not reload the old state from the store.
        _stateLoaded = true;
        if (Store == null)
            return;
        try
        {
            await Store.ClearAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Log($"[Consumables] Failed to clear persisted state: {ex.Message}", LogLevel.Normal);
        }
    }

    private static IConsumableStore RequireStore()
    {
        return Store ?? throw new InvalidOperationException("ConsumableService.Store must be set before use (see norraRia.WinUI/WPF/MAUI ConsumableStore).");
    }

    private static void RequireConfigured()
    {
        // AppId must be positive; an empty BaseUrl or ApiKey also fails.
        if (string.IsNullOrEmpty(BaseUrl) || string.IsNullOrEmpty(ApiKey) || AppId <= 0)
            throw new InvalidOperationException("ConsumableService is not configured — set BaseUrl, ApiKey, and AppId first.");
    }
}

public sealed class ConsumableState
{
    public required string AccountKey { get; init; }
    public DateTime LastRefreshedUtc { get; set; }
    /// <summary>
    /// Keyed by typeKey with the default ordinal comparer, so keys differing only in case are
    /// separate entries.
    /// </summary>
    public Dictionary<string, ConsumableBalanceSnapshot> Balances { get; set; } = new();
}

public sealed class ConsumableBalanceSnapshot
{
    public string DisplayName { get; set; } = "";
    public string UnitLabel { get; set; } = "";
    public int Balance { get; set; }
}
}
