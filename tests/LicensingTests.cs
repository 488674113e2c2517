using ControlCenterStub;
using drarenix.Tools;
using drarenix.Tools.Consumables;
using drarenix.Tools.Licensing;

namespace drarenix.Tests;

/// <summary>
/// Counts SaveAsync and ClearAsync calls, so tests can show that a refusal saved nothing or that a
/// revocation cleared exactly once.
/// </summary>
internal sealed class MemoryLicenseStore : ILicenseStore
{
    public LicenseState? State;
    public int Saves, Clears;
    public Task<LicenseState?> LoadAsync() => Task.FromResult(State);
    public Task SaveAsync(LicenseState state) { State = state; Saves++; return Task.CompletedTask; }
    public Task ClearAsync() { State = null; Clears++; return Task.CompletedTask; }
}

internal sealed class MemoryConsumableStore : IConsumableStore
{
    public ConsumableState? State;
    public int Clears;
    public Task<ConsumableState?> LoadAsync() => Task.FromResult(State);
    public Task SaveAsync(ConsumableState state) { State = state; return Task.CompletedTask; }
    public Task ClearAsync() { State = null; Clears++; return Task.CompletedTask; }
}

public class LicensingTests
{
    private static MemoryLicenseStore Use(StandIn standIn, LicenseState? stored = null)
    {
        standIn.UseForControlCenter();
        LicenseService.ResetForTests();
        LicenseService.BaseUrl = standIn.Url;
        LicenseService.ApiKey = standIn.ApiKey;
        LicenseService.AppId = 1;
        var store = new MemoryLicenseStore { State = stored };
        LicenseService.Store = store;
        return store;
    }

    /// <summary>A state as a store would hold it, last validated <paramref name="daysAgo"/> days ago.</summary>
    private static LicenseState Stored(double daysAgo) => new()
    {
        LicenseKey = "STORED-KEY", DeviceId = "device-1", LastValidatedUtc = DateTime.UtcNow.AddDays(-daysAgo)
    };

    /// <summary>
    /// Just the paths, in call order, for comparing against an expected sequence.
    /// </summary>
    private static string[] Paths(StandIn standIn) => [.. standIn.Center.LicenseCalls.Select(c => c.Path)];

    [Fact]
    public async Task ActivateRefusesUnknownAndBlankKeys()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);

        // A blank key is refused before any call goes out; an unknown key makes exactly one
        // activate call and stores nothing.
        Assert.Equal(LicenseActivationOutcome.InvalidKey, await LicenseService.ActivateAsync("  "));
        Assert.Empty(standIn.Center.LicenseCalls);
        Assert.Equal(LicenseActivationOutcome.InvalidKey, await LicenseService.ActivateAsync("UNKNOWN-KEY"));
        Assert.Equal(["/licenses/paddle/activate"], Paths(standIn));
        Assert.Equal("UNKNOWN-KEY", standIn.Center.LicenseCalls[0].LicenseKey);
        Assert.Null(store.State);
        Assert.Equal(0, store.Saves);
        Assert.False(LicenseService.IsLicensed);

        // Without a base URL the service throws instead of returning an outcome.
        LicenseService.BaseUrl = "";
        await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseService.ActivateAsync("UNKNOWN-KEY"));
    }

    [Fact]
    public async Task EnsureValidIsUnlicensedWithoutStateAndRevokesARefusedStoredState()
    {
        await using var standIn = await StandIn.StartAsync();
        Use(standIn);
        // With nothing stored the result is Unlicensed and no call is made.
        Assert.Equal(LicenseCheckState.Unlicensed, await LicenseService.EnsureValidAsync());
        Assert.Empty(standIn.Center.LicenseCalls);

        var store = Use(standIn, Stored(daysAgo: 4));
        Assert.Equal(LicenseCheckState.Revoked, await LicenseService.EnsureValidAsync());
        Assert.Equal(new LicenseCall("/licenses/paddle/validate", "STORED-KEY", "device-1"), Assert.Single(standIn.Center.LicenseCalls));
        Assert.Null(store.State);
        Assert.Equal(1, store.Clears);
        Assert.False(LicenseService.IsLicensed);
        Assert.Null(LicenseService.CurrentLicense);
    }

    [Fact]
    public async Task AStaleInstallTokenIsRefreshedOnceBeforeTheValidationIsRetried()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn, Stored(daysAgo: 4));
        var tokens = new MemoryTokenStore { Token = "token-from-an-earlier-run" };
        InstallTokenProvider.Store = tokens;

        Assert.Equal(LicenseCheckState.Revoked, await LicenseService.EnsureValidAsync(forceOnline: true));
        Assert.Equal(1, standIn.Center.InstallTokensIssued);
        Assert.NotEqual("token-from-an-earlier-run", tokens.Token);
        Assert.Equal(InstallTokenProvider.Current, tokens.Token);
        Assert.Equal("/licenses/paddle/validate", Assert.Single(standIn.Center.LicenseCalls).Path);
        Assert.Null(store.State);
    }

    [Fact]
    public async Task ClaimRecoveryAndPortableCallsAreRefusedWithNothingStored()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);

        // With nothing stored, deactivating and forgetting a portable license both report success
        // without touching the store; every call that needs a license or a verified claim fails.
        Assert.True(await LicenseService.DeactivateAsync());
        Assert.Equal(StoreClaimOutcome.Failed, (await LicenseService.ClaimFromStoreAsync("buyer@example.com")).Outcome);
        Assert.Equal(StoreClaimOutcome.Failed, (await LicenseService.ClaimFromStoreAsync(" ")).Outcome);
        Assert.False(await LicenseService.ConfirmStoreClaimAsync("buyer@example.com", "123456"));
        Assert.False(await LicenseService.RequestRecoveryAsync("buyer@example.com"));
        Assert.Null(await LicenseService.ConfirmRecoveryAsync("buyer@example.com", "123456"));
        Assert.Null(await LicenseService.TryIssuePortableLicenseKeyAsync("paired-device", "Laptop"));
        Assert.True(await LicenseService.ForgetCurrentPortableLicenseAsync());

        // Only four calls go out. The blank-email claim, the portable-key request, deactivation
        // and forgetting make none.
        Assert.Equal([
            "/licenses/paddle/claim-from-store", "/licenses/paddle/claim-from-store/verify",
            "/licenses/paddle/recover/request", "/licenses/paddle/recover/confirm"], Paths(standIn));
        Assert.Equal(0, store.Saves + store.Clears);
        Assert.Equal(LicenseCheckState.Unlicensed, LicenseService.State);
    }

    [Fact]
    public async Task FreshProcessUsesTheStoredDeviceAndDeactivatesTheStoredKey()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn, Stored(daysAgo: 4));

        // Re-activating reuses the stored device id, so no second device slot is taken.
        Assert.Equal(LicenseActivationOutcome.InvalidKey, await LicenseService.ActivateAsync("OTHER-KEY"));
        Assert.Equal(new LicenseCall("/licenses/paddle/activate", "OTHER-KEY", "device-1"), standIn.Center.LicenseCalls[^1]);
        // A refused key leaves the already stored state in place.
        Assert.NotNull(store.State);

        // The portable-key request sends the stored key, with the paired device's id in the device
        // field, and gets no key back.
        store = Use(standIn, store.State);
        Assert.Null(await LicenseService.TryIssuePortableLicenseKeyAsync("paired-device", "Laptop"));
        Assert.Equal(new LicenseCall("/licenses/generate-key", "STORED-KEY", "paired-device"), standIn.Center.LicenseCalls[^1]);

        store = Use(standIn, store.State);
        // The stand-in answers 404 (no such activation), which counts as released.
        Assert.True(await LicenseService.DeactivateAsync());
        Assert.Equal(new LicenseCall("/licenses/paddle/deactivate", "STORED-KEY", "device-1"), standIn.Center.LicenseCalls[^1]);
        // Release clears the store once; the count starts at zero because Use built a new store.
        Assert.Null(store.State);
        Assert.Equal(1, store.Clears);
        Assert.Equal(LicenseCheckState.Unlicensed, LicenseService.State);
    }

    /// <summary>
    /// A fixed instant keeps the policy tests independent of the real clock.
    /// </summary>
    private static readonly DateTime Now = new(2026, 3, 10, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Builds a state validated, and optionally expired, the given hours before Now; negative hours
    /// lie after Now.
    /// </summary>
    private static LicenseState At(double validatedHoursAgo, double? expiredHoursAgo) => new()
    {
        LicenseKey = "K", DeviceId = "D",
        LastValidatedUtc = Now.AddHours(-validatedHoursAgo),
        ExpiresAtUtc = expiredHoursAgo is { } h ? Now.AddHours(-h) : null
    };

    [Theory]
    [InlineData(null, null, "NoState")]
    [InlineData(71.0, null, "UseCachedValid")]
    [InlineData(72.0, null, "NeedsOnlineCheck")]        // strict bound at the revalidation interval
    [InlineData(1.0, 23.0, "UseCachedValid")]           // expired, but within the clock skew
    [InlineData(1.0, 25.0, "ExpiredSubscription")]
    [InlineData(-23.0, null, "UseCachedValid")]         // validated "in the future", within the skew
    [InlineData(-25.0, null, "NeedsOnlineCheck")]       // clock rolled back past the skew
    public void CacheDecisionFollowsIntervalExpiryAndSkew(double? validatedHoursAgo, double? expiredHoursAgo, string expected)
    {
        var state = validatedHoursAgo is { } v ? At(v, expiredHoursAgo) : null;
        // Interval 3 days (72h), skew 24h. At 71h the cache is used and at 72h an online check is
        // needed, so the cache holds only while the age is below the interval. An expiry or a
        // future validation time up to 24h away is tolerated; 25h is not.
        var decision = LicensePolicy.EvaluateCache(state, Now, TimeSpan.FromDays(3), TimeSpan.FromHours(24));
        // The decision is compared by name, so the strings in the data rows must match its member
        // names.
        Assert.Equal(expected, decision.ToString());
    }

    [Theory]
    [InlineData(13 * 24.0, null, LicenseCheckState.OfflineGrace)]
    [InlineData(14 * 24.0, null, LicenseCheckState.OfflineGrace)]   // inclusive bound at the grace period
    [InlineData(14 * 24.0 + 1, null, LicenseCheckState.Expired)]
    [InlineData(24.0, 23.0, LicenseCheckState.OfflineGrace)]        // expired, but within the clock skew
    [InlineData(24.0, 25.0, LicenseCheckState.Expired)]
    public void OfflineGraceFollowsWindowAndExpiry(double validatedHoursAgo, double? expiredHoursAgo, LicenseCheckState expected)
    {
        // Grace 14 days (336h). At 312h and at 336h the result is OfflineGrace, and at 337h it is
        // Expired, so the bound is inclusive. An expiry 23h ago is forgiven by the 24h skew; 25h
        // is not.
        var result = LicensePolicy.AfterNetworkFailure(At(validatedHoursAgo, expiredHoursAgo), Now, TimeSpan.FromDays(14), TimeSpan.FromHours(24));
        Assert.Equal(expected, result);
    }
}

public class ConsumablesTests
{
    private static MemoryConsumableStore Use(StandIn standIn)
    {
        standIn.UseForControlCenter();
        ConsumableService.ResetForTests();
        ConsumableService.BaseUrl = standIn.Url;
        ConsumableService.ApiKey = standIn.ApiKey;
        ConsumableService.AppId = 1;
        var store = new MemoryConsumableStore();
        ConsumableService.Store = store;
        return store;
    }

    [Fact]
    public async Task WithoutAnAccountNothingActivatesOrSpends()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);

        Assert.False(await ConsumableService.ActivateAsync("unknown-account"));
        Assert.False(ConsumableService.IsActivated);
        Assert.Null(store.State);
        Assert.Equal(ConsumableSpendOutcome.Failed, await ConsumableService.SpendAsync("gems", 1));
        Assert.Equal(ConsumableSpendOutcome.Failed, await ConsumableService.SpendAsync("gems", -1));
        Assert.False(await ConsumableService.RequestRecoveryAsync("nobody@example.com"));
    }

    [Fact]
    public async Task AnAddedAccountActivatesSpendsRefreshesAndRecovers()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);
        const string email = "player@example.com";
        var key = standIn.Center.AddConsumableAccount(email, 1,
            new CreditType("gems", "Gems", "gem", 10), new CreditType("coins", "Coins", "coin", 5));
        var changes = 0;
        // Kept in a variable so that finally can remove the handler from the static event.
        Action onChange = () => changes++;
        ConsumableService.BalancesChanged += onChange;
        try
        {
            Assert.True(await ConsumableService.ActivateAsync(key));
            Assert.Equal(key, store.State?.AccountKey);

            ConsumableService.ResetForTests();   // a fresh process reads the store
            // Cached balances come from the saved state, with the display name, unit and amount
            // given at creation. An unknown type gives null.
            var gems = await ConsumableService.GetCachedBalanceAsync("gems");
            Assert.Equal(("Gems", "gem", 10), (gems!.DisplayName, gems.UnitLabel, gems.Balance));
            Assert.Equal(5, (await ConsumableService.GetCachedBalancesAsync())["coins"].Balance);
            Assert.Null(await ConsumableService.GetCachedBalanceAsync("stars"));

            changes = 0;
            // A successful spend lowers the cached gems from 10 to 7 and raises BalancesChanged
            // once.
            Assert.Equal(ConsumableSpendOutcome.Spent, await ConsumableService.SpendAsync("gems", 3, "hint"));
            Assert.Equal(7, (await ConsumableService.GetCachedBalanceAsync("gems"))!.Balance);
            Assert.Equal(1, changes);

            standIn.Center.SetConsumableBalance(key, "coins", 8);
            Assert.Equal(ConsumableSpendOutcome.InsufficientBalance, await ConsumableService.SpendAsync("gems", 8));
            Assert.Equal(8, (await ConsumableService.GetCachedBalanceAsync("coins"))!.Balance);
            Assert.Equal(7, (await ConsumableService.GetCachedBalanceAsync("gems"))!.Balance);
            Assert.Equal(ConsumableSpendOutcome.UnknownType, await ConsumableService.SpendAsync("stars", 1));

            standIn.Center.SetConsumableBalance(key, "gems", 50);
            Assert.Equal(50, (await ConsumableService.RefreshBalancesAsync())["gems"].Balance);
            Assert.Equal(50, store.State!.Balances["gems"].Balance);

            Assert.True(await ConsumableService.RequestRecoveryAsync(email));
            // A wrong code gives null; the mailed code gives one account with its app name, key
            // and current balances.
            Assert.Null(await ConsumableService.ConfirmRecoveryAsync(email, "wrong"));
            var recovered = Assert.Single((await ConsumableService.ConfirmRecoveryAsync(email, standIn.LastCode(email)))!);
            Assert.Equal(("Example App", key), (recovered.AppName, recovered.AccountKey));
            Assert.Equal(50, recovered.Balances.Single(b => b.TypeKey == "gems").Balance);

            // Deactivation empties both the store and the cache.
            await ConsumableService.DeactivateAsync();
            Assert.False(ConsumableService.IsActivated);
            Assert.Null(store.State);
            Assert.Empty(await ConsumableService.GetCachedBalancesAsync());

            Assert.True(await ConsumableService.ActivateAsync(recovered.AccountKey));
            standIn.Center.ForgetConsumableAccount(key);
            Assert.Empty(await ConsumableService.RefreshBalancesAsync());
            Assert.False(ConsumableService.IsActivated);
            Assert.Null(store.State);
        }
        finally { ConsumableService.BalancesChanged -= onChange; }
    }
}
