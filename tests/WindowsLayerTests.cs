/*
 * Tests for a static toast notification service and for several stores whose saved state outlives
 * a single instance. The toast tests share the service's static list and its ToastsChanged event,
 * so each one clears the list first and restores any static setting it changes. The store tests
 * read back through a freshly constructed store to show the data persists beyond the instance that
 * wrote it. The consumable test runs the service against a local StandIn server.
 */
using ControlCenterStub;
using drarenix.Tools;
using drarenix.Tools.Consumables;
using drarenix.Tools.Licensing;
using drarenix.Tools.Storage;
using drarenix.Tools.Sync;

namespace drarenix.Tests;

public class ToastNotificationServiceTests
{
    /// <summary>
    /// Counts how many times ToastsChanged fires while the action runs. The handler is removed in
    /// finally so that a failing assertion does not leave it attached to the static event, where it
    /// would keep counting during later tests.
    /// </summary>
    private static int Changes(Action action)
    {
        var count = 0;
        Action handler = () => count++;
        ToastNotificationService.ToastsChanged += handler;
        try { action(); } finally { ToastNotificationService.ToastsChanged -= handler; }
        return count;
    }

    [Fact]
    public void PostAppliesTheDefaultAutoExpireAndRaisesChanges()
    {
        // The service is static, so toasts left over from other tests are cleared first so the
        // counts below start from an empty list.
        ToastNotificationService.DismissAll();
        // DefaultAutoExpire is static as well, so the finally block puts it back to null for the
        // other tests.
        ToastNotificationService.DefaultAutoExpire = TimeSpan.FromSeconds(5);
        try
        {
            ToastEntry? entry = null;
            Assert.Equal(1, Changes(() => entry = ToastNotificationService.Post("Saved", "All done")));
            var before = ToastNotificationService.Current;
            Assert.Same(entry, Assert.Single(before));
            Assert.Equal(TimeSpan.FromSeconds(5), entry!.AutoExpire);
            // An explicit autoExpire overrides the default, while zero or negative values give a
            // null AutoExpire instead of falling back to the default.
            Assert.Equal(TimeSpan.FromSeconds(2), ToastNotificationService.Post("t", "m", autoExpire: TimeSpan.FromSeconds(2)).AutoExpire);
            Assert.Single(before);   // a snapshot: later posts leave it as it was
            Assert.Null(ToastNotificationService.Post("t", "m", autoExpire: TimeSpan.Zero).AutoExpire);
            Assert.Null(ToastNotificationService.Post("t", "m", autoExpire: TimeSpan.FromSeconds(-1)).AutoExpire);

            // Dismissing an unknown id raises no change; dismissing a real one raises exactly one.
            Assert.Equal(0, Changes(() => ToastNotificationService.Dismiss(-42)));
            Assert.Equal(1, Changes(() => ToastNotificationService.Dismiss(entry.Id)));
            // Four toasts were posted and one was dismissed, which leaves three.
            Assert.Equal(3, ToastNotificationService.Current.Count);
            ToastNotificationService.DismissAll();
            Assert.Empty(ToastNotificationService.Current);
        }
        finally { ToastNotificationService.DefaultAutoExpire = null; }
    }

    [Fact]
    public void ProgressToastUpdatesCompletesAndIgnoresLateUpdates()
    {
        ToastNotificationService.DismissAll();
        var cancelled = false;
        var entry = ToastNotificationService.PostProgress("Export", "starting", () => cancelled = true);
        Assert.True(entry.IsProgress && entry.IsIndeterminate);

        // Progress is clamped into the 0 to 1 range: 1.4 becomes 1 and -0.2 becomes 0. Passing a
        // value clears IsIndeterminate, and passing null sets it again.
        ToastNotificationService.UpdateProgress(entry, "half", 1.4, "140 %");
        Assert.Equal((1d, false, "half"), (entry.ProgressValue, entry.IsIndeterminate, entry.Message));
        ToastNotificationService.UpdateProgress(entry, "below", -0.2);
        Assert.Equal(0d, entry.ProgressValue);
        ToastNotificationService.UpdateProgress(entry, "unknown", null);
        Assert.True(entry.IsIndeterminate);

        // Complete turns the entry into an ordinary toast by clearing its progress value and its
        // cancellation action. Because the action is gone, the later Cancel does not run the
        // callback.
        ToastNotificationService.Complete(entry, "Exported", ToastSeverity.Success);
        Assert.Equal((false, (double?)null, (Action?)null, ToastSeverity.Success, "Exported"),
            (entry.IsProgress, entry.ProgressValue, entry.CancellationAction, entry.Severity, entry.Message));
        ToastNotificationService.Cancel(entry);
        Assert.False(cancelled);

        // Once the entry is dismissed, late updates and completions raise no change and leave its
        // message as it was.
        ToastNotificationService.Dismiss(entry.Id);
        Assert.Equal(0, Changes(() =>
        {
            ToastNotificationService.UpdateProgress(entry, "late", 0.5);
            ToastNotificationService.Complete(entry, "late");
        }));
        Assert.Equal("Exported", entry.Message);
    }

    [Fact]
    public void CancelRunsTheActionOutsideTheLock()
    {
        ToastNotificationService.DismissAll();
        // Starts as null! because the callback captures the variable before it is assigned. Cancel
        // runs the callback only after PostProgress has returned and filled it in.
        ToastEntry entry = null!;
        var seenFromOtherThread = -1;
        entry = ToastNotificationService.PostProgress("Upload", "", () =>
        {
            // Another thread reading the list would block here if the lock were still held.
            seenFromOtherThread = Task.Run(() => ToastNotificationService.Current.Count).Wait(2000) ? 1 : 0;
            ToastNotificationService.Complete(entry, "Cancelled", ToastSeverity.Warning);
        });
        ToastNotificationService.Cancel(entry);
        Assert.Equal(1, seenFromOtherThread);
        Assert.Equal(ToastSeverity.Warning, entry.Severity);
        ToastNotificationService.DismissAll();
    }
}

public class CredentialVaultStoreTests
{
    [Fact]
    public async Task InstallTokenStoreSavesLoadsAndClears()
    {
        var store = new InstallTokenStore();
        // The store keeps data between runs, so it is cleared first; LoadAsync then returns null
        // when nothing is saved.
        await store.ClearAsync();
        Assert.Null(await store.LoadAsync());
        await store.SaveAsync("token-1");
        await store.SaveAsync("token-2");
        // The second save replaces the first, and a new instance reads it back.
        Assert.Equal("token-2", await new InstallTokenStore().LoadAsync());
        // Saving an empty token leaves nothing to load, so LoadAsync returns null.
        await store.SaveAsync("");
        Assert.Null(await store.LoadAsync());
        await store.ClearAsync();
        Assert.Null(await store.LoadAsync());
    }

    [Fact]
    public async Task LicenseAndConsumableStoresSaveLoadAndClear()
    {
        var licenses = new LicenseStore();
        // The timestamp is built with Kind set to UTC so the round trip can be compared exactly.
        var validated = new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc);
        await licenses.SaveAsync(new LicenseState { LicenseKey = "K-1", DeviceId = "d1", AddonIds = ["pro"], LastValidatedUtc = validated });
        var license = await new LicenseStore().LoadAsync();
        Assert.Equal(("K-1", "d1", validated), (license!.LicenseKey, license.DeviceId, license.LastValidatedUtc));
        Assert.Equal(["pro"], license.AddonIds);
        await licenses.ClearAsync();
        Assert.Null(await licenses.LoadAsync());

        var wallets = new ConsumableStore();
        var state = new ConsumableState { AccountKey = "A-1" };
        state.Balances["gems"] = new ConsumableBalanceSnapshot { DisplayName = "Gems", UnitLabel = "gem", Balance = 7 };
        await wallets.SaveAsync(state);
        var wallet = await new ConsumableStore().LoadAsync();
        Assert.Equal(("A-1", "Gems", 7), (wallet!.AccountKey, wallet.Balances["gems"].DisplayName, wallet.Balances["gems"].Balance));
        await wallets.ClearAsync();
        Assert.Null(await wallets.LoadAsync());
    }

    [Fact]
    public async Task ConsumableServiceReadsItsBalanceBackFromTheVault()
    {
        await using var standIn = await StandIn.StartAsync();
        standIn.UseForControlCenter();
        // Creates an account holding 12 gems on the StandIn server and returns the key used to
        // activate it.
        var key = standIn.Center.AddConsumableAccount("ann@example.test", 1, new CreditType("gems", "Gems", "gem", 12));
        // Clears the service's static state before pointing it at the StandIn server and at a
        // fresh store.
        ConsumableService.ResetForTests();
        (ConsumableService.BaseUrl, ConsumableService.ApiKey, ConsumableService.AppId) = (standIn.Url, standIn.ApiKey, 1);
        ConsumableService.Store = new ConsumableStore();
        try
        {
            Assert.True(await ConsumableService.ActivateAsync(key));
            Assert.Equal(ConsumableSpendOutcome.Spent, await ConsumableService.SpendAsync("gems", 5));
            // Spending 5 of the 12 gems leaves 7. The test polls a new store instead of reading
            // once because the save can finish after SpendAsync returns.
            await StandIn.WaitUntil(() => new ConsumableStore().LoadAsync().Result?.Balances["gems"].Balance == 7);

            ConsumableService.ResetForTests();
            // After the reset, the cached balance of 7 can only come from the persisted store.
            Assert.Equal(7, (await ConsumableService.GetCachedBalanceAsync("gems"))!.Balance);
        }
        finally
        {
            // Deactivating and resetting in finally keeps the static service clean for later tests
            // even if an assertion fails.
            await ConsumableService.DeactivateAsync();
            ConsumableService.ResetForTests();
        }
    }

    [Fact]
    public async Task StorageCredentialStoreKeepsOneStatePerOwner()
    {
        var store = new StorageCredentialStore();
        var expires = new DateTime(2027, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        await store.StoreOwnerStateAsync("ann", new StorageOwnerState { OwnerId = "ann", KdfSalt = [1, 2, 3], KdfIterations = 1000, StorageToken = "s1", StorageTokenExpiresAt = expires });
        // A second save for the same owner replaces the first, so the load below sees token s2.
        // Owner bob is kept separately.
        await store.StoreOwnerStateAsync("ann", new StorageOwnerState { OwnerId = "ann", KdfSalt = [1, 2, 3], KdfIterations = 1000, StorageToken = "s2", StorageTokenExpiresAt = expires });
        await store.StoreOwnerStateAsync("bob", new StorageOwnerState { OwnerId = "bob", KdfSalt = [9], KdfIterations = 5 });

        var ann = await new StorageCredentialStore().LoadOwnerStateAsync("ann");
        Assert.Equal(("ann", 1000, "s2", (DateTime?)expires), (ann!.OwnerId, ann.KdfIterations, ann.StorageToken, ann.StorageTokenExpiresAt));
        Assert.Equal([1, 2, 3], ann.KdfSalt);

        // Deleting one owner's state leaves the other owner's state in place.
        await store.DeleteOwnerStateAsync("ann");
        Assert.Null(await store.LoadOwnerStateAsync("ann"));
        Assert.Equal(5, (await store.LoadOwnerStateAsync("bob"))!.KdfIterations);
        await store.DeleteOwnerStateAsync("bob");
    }

    [Fact]
    public async Task SyncKeyStoreKeepsOneSecretPerGroupKey()
    {
        var store = new SyncKeyStore();
        // Every known group is deleted first so the list starts empty.
        foreach (var id in await store.ListKnownGroupIdsAsync())
            await store.DeleteGroupSecretAsync(id);
        Assert.Empty(await store.ListKnownGroupIdsAsync());

        var key = SyncCryptography.GenerateGroupKey();
        // The generated key must come back byte for byte. The photos entry leaves LastSeenSeq
        // unset.
        await store.StoreGroupSecretAsync("notes", new SyncGroupSecret { DeviceToken = "t1", GroupKey = key, DeviceId = "d1", AppId = 1, LastSeenSeq = 7 });
        await store.StoreGroupSecretAsync("photos", new SyncGroupSecret { DeviceToken = "t2", GroupKey = [1, 2], DeviceId = "d2", AppId = 1 });
        var loaded = await new SyncKeyStore().LoadGroupSecretAsync("notes");
        Assert.Equal(("t1", "d1", 7L), (loaded!.DeviceToken, loaded.DeviceId, loaded.LastSeenSeq));
        Assert.Equal(key, loaded.GroupKey);
        // The ids are sorted before comparing so the test does not depend on the order the store
        // lists them in.
        Assert.Equal(["notes", "photos"], (await store.ListKnownGroupIdsAsync()).Order());

        await store.DeleteGroupSecretAsync("notes");
        Assert.Null(await store.LoadGroupSecretAsync("notes"));
        Assert.Equal(["photos"], await store.ListKnownGroupIdsAsync());
        await store.DeleteGroupSecretAsync("photos");
    }
}
