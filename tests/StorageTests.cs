/*
 * Tests the static StorageService client against a StandIn server. The tests cover registration
 * with email-code verification, and encrypted save, load, list and delete. They also cover
 * unlocking on a device with no local state, resuming a persisted session, and renewing an expired
 * server session without a new code. Each test calls Use first, which locks any earlier session
 * and points the service and control-center settings at a fresh server with an in-memory
 * credential store. Tests read that store directly to check the salt, iteration count, token and
 * expiry the service persisted.
 */
using System.Text;
using System.Text.Json;
using drarenix.Tools.Storage;

namespace drarenix.Tests;

public class StorageTests
{
    /// <summary>
    /// Every registration and unlock uses this passphrase; the wrong-passphrase case uses its own
    /// literal.
    /// </summary>
    private const string Passphrase = "correct horse battery staple";

    /// <summary>Keeps each owner's state as JSON with default options, as the part 003 store does.</summary>
    private sealed class MemoryCredentialStore : IStorageCredentialStore
    {
        /// <summary>
        /// Keyed by owner id; storing again for the same owner replaces the earlier JSON.
        /// </summary>
        private readonly Dictionary<string, string> _states = [];

        public Task StoreOwnerStateAsync(string ownerId, StorageOwnerState state)
        {
            // Going through a string means each load returns a new object, never the instance the
            // service stored.
            _states[ownerId] = JsonSerializer.Serialize(state);
            return Task.CompletedTask;
        }

        /// <summary>
        /// An owner with nothing stored gives null, which tests use to check that nothing was
        /// persisted.
        /// </summary>
        public Task<StorageOwnerState?> LoadOwnerStateAsync(string ownerId) =>
            Task.FromResult(_states.TryGetValue(ownerId, out var json) ? JsonSerializer.Deserialize<StorageOwnerState>(json) : null);

        public Task DeleteOwnerStateAsync(string ownerId)
        {
            _states.Remove(ownerId);
            return Task.CompletedTask;
        }
    }

    private static MemoryCredentialStore Use(StandIn standIn)
    {
        // Locking first drops any session a previous test left in the static service before its
        // settings change.
        StorageService.Lock();
        standIn.UseForControlCenter();
        StorageService.BaseUrl = standIn.Url;
        StorageService.ApiKey = standIn.ApiKey;
        StorageService.AppId = 1;
        var store = new MemoryCredentialStore();
        // The service persists owner state through this store, so the store is returned for the
        // tests to inspect.
        StorageService.CredentialStore = store;
        return store;
    }

    private static async Task RegisterAndVerifyAsync(StandIn standIn, string ownerId)
    {
        // Registration alone never unlocks; it returns VerificationRequired and mails a code.
        Assert.Equal(StorageAuthOutcome.VerificationRequired, await StorageService.RegisterAsync(ownerId, Passphrase));
        Assert.True(await StorageService.VerifyEmailAsync(standIn.LastCode(ownerId)));
    }

    private static int Mails(StandIn standIn, string to) => standIn.Center.Outbox.Count(m => m.To == to);

    [Fact]
    public async Task RegisterIsUnlockedOnlyByTheNewestMailedCode()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);
        const string owner = "register@storage.test";

        Assert.Equal(StorageAuthOutcome.VerificationRequired, await StorageService.RegisterAsync(owner, Passphrase));
        Assert.True(StorageService.IsPendingEmailVerification);
        Assert.False(StorageService.IsUnlocked);
        var first = standIn.LastCode(owner);
        // Adding one modulo 1,000,000 and padding to six digits gives a well-formed code that
        // always differs from the mailed one; for example, 999999 becomes 000000 and 000123
        // becomes 000124.
        Assert.False(await StorageService.VerifyEmailAsync(((int.Parse(first) + 1) % 1_000_000).ToString("D6")));
        Assert.False(StorageService.IsUnlocked);
        // A rejected code leaves the service locked and nothing persisted for the owner.
        Assert.Null(await store.LoadOwnerStateAsync(owner));

        Assert.True(await StorageService.ResendVerificationEmailAsync());
        Assert.Equal(2, Mails(standIn, owner));
        var second = standIn.LastCode(owner);
        // The resent code can equal the first by chance, so the old code is only tried when the
        // two differ.
        if (second != first)
            Assert.False(await StorageService.VerifyEmailAsync(first));
        Assert.True(await StorageService.VerifyEmailAsync(second));
        Assert.True(StorageService.IsUnlocked);
        Assert.False(StorageService.IsPendingEmailVerification);

        var state = await store.LoadOwnerStateAsync(owner);
        Assert.NotNull(state);
        Assert.Equal(owner, state.OwnerId);
        // Successful verification persists the KDF parameters, a salt and a storage token whose
        // expiry lies in the future.
        Assert.Equal(300000, state.KdfIterations);
        Assert.NotEmpty(state.KdfSalt);
        Assert.False(string.IsNullOrEmpty(state.StorageToken));
        Assert.True(state.StorageTokenExpiresAt > DateTime.UtcNow);
    }

    [Fact]
    public async Task UnlockedDataIsSavedEncryptedListedAndDeleted()
    {
        await using var standIn = await StandIn.StartAsync();
        Use(standIn);
        const string owner = "data@storage.test";
        await RegisterAndVerifyAsync(standIn, owner);

        var notes1 = Encoding.UTF8.GetBytes("first plaintext notes");
        var notes2 = Encoding.UTF8.GetBytes("second plaintext notes, longer");
        var settings = Encoding.UTF8.GetBytes("{\"theme\":\"plaintext-dark\"}");
        Assert.True(await StorageService.SaveDataAsync("notes", notes1));
        Assert.True(await StorageService.SaveDataAsync("user settings/theme", settings, "json"));
        // Saving an existing key replaces its content and raises its version, which the list shows
        // as 2.
        Assert.True(await StorageService.SaveDataAsync("notes", notes2));
        Assert.Equal(notes2, await StorageService.LoadDataAsync("notes"));
        Assert.Equal(settings, await StorageService.LoadDataAsync("user settings/theme"));

        var list = await StorageService.ListDataAsync();
        Assert.Equal(new[] { "notes", "user settings/theme" }, list.Select(i => i.DataKey));
        // A save without a content type is listed as app-data. Each listed size is the plaintext
        // length plus 28, so the server holds something longer than the plaintext.
        Assert.Equal(("app-data", 2, notes2.Length + 28L), (list[0].ContentType, list[0].Version, list[0].SizeBytes));
        Assert.Equal(("json", 1, settings.Length + 28L), (list[1].ContentType, list[1].Version, list[1].SizeBytes));
        Assert.True(list[0].UpdatedAt > DateTime.UtcNow.AddMinutes(-5));

        // StoredCiphertexts is what the server holds for the owner. None of it may contain either
        // plaintext, or even the word plaintext that both inputs share.
        var held = standIn.Center.StoredCiphertexts(owner);
        Assert.Equal(2, held.Count);
        foreach (var ciphertext in held)
            foreach (var plain in new[] { notes2, settings, Encoding.UTF8.GetBytes("plaintext") })
                Assert.True(ciphertext.AsSpan().IndexOf(plain) < 0);

        Assert.True(await StorageService.DeleteDataAsync("notes"));
        // Deleting a key that is already gone returns false.
        Assert.False(await StorageService.DeleteDataAsync("notes"));
        Assert.Null(await StorageService.LoadDataAsync("notes"));
        Assert.Equal(new[] { "user settings/theme" }, (await StorageService.ListDataAsync()).Select(i => i.DataKey));

        // Lock only drops the session in memory: saves then fail, loads return null, and the
        // server still holds the one remaining item.
        StorageService.Lock();
        Assert.False(await StorageService.SaveDataAsync("notes", notes1));
        Assert.Null(await StorageService.LoadDataAsync("user settings/theme"));
        Assert.Single(standIn.Center.StoredCiphertexts(owner));
    }

    [Fact]
    public async Task UnlockChecksThePassphraseWithTheServersSaltThenNeedsTheCode()
    {
        await using var standIn = await StandIn.StartAsync();
        Use(standIn);
        const string owner = "unlock@storage.test";
        await RegisterAndVerifyAsync(standIn, owner);
        var data = Encoding.UTF8.GetBytes("kept across devices");
        Assert.True(await StorageService.SaveDataAsync("notes", data));

        // A new device: no local state, so the salt and iteration count come from the server.
        StorageService.Lock();
        // An empty store stands for a second device with no saved salt or token.
        StorageService.CredentialStore = new MemoryCredentialStore();
        // A wrong passphrase gives InvalidCredentials and starts no email verification.
        Assert.Equal(StorageAuthOutcome.InvalidCredentials, await StorageService.UnlockAsync(owner, "wrong passphrase"));
        Assert.False(StorageService.IsPendingEmailVerification);
        // An owner the server does not know gives Failed rather than InvalidCredentials.
        Assert.Equal(StorageAuthOutcome.Failed, await StorageService.UnlockAsync("nobody@storage.test", Passphrase));

        var mails = Mails(standIn, owner);
        // Even the right passphrase only yields VerificationRequired: one more code is mailed and
        // the service stays locked until that code is verified.
        Assert.Equal(StorageAuthOutcome.VerificationRequired, await StorageService.UnlockAsync(owner, Passphrase));
        Assert.False(StorageService.IsUnlocked);
        Assert.Equal(mails + 1, Mails(standIn, owner));
        Assert.True(await StorageService.VerifyEmailAsync(standIn.LastCode(owner)));
        Assert.True(StorageService.IsUnlocked);
        Assert.Equal(data, await StorageService.LoadDataAsync("notes"));
    }

    [Fact]
    public async Task ResumeUsesThePersistedSessionUntilLockAsyncClearsIt()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);
        const string owner = "resume@storage.test";
        await RegisterAndVerifyAsync(standIn, owner);
        var data = Encoding.UTF8.GetBytes("resumed");
        Assert.True(await StorageService.SaveDataAsync("notes", data));
        var mails = Mails(standIn, owner);

        StorageService.Lock();
        Assert.False(StorageService.IsUnlocked);
        var token = (await store.LoadOwnerStateAsync(owner))?.StorageToken;
        Assert.False(string.IsNullOrEmpty(token));

        // Resuming uses the persisted state and the passphrase to reopen the session.
        Assert.True(await StorageService.TryResumeAsync(owner, Passphrase));
        Assert.True(StorageService.IsUnlocked);
        Assert.Equal(data, await StorageService.LoadDataAsync("notes"));
        // No login happened: no code was mailed and the persisted token is still the one in use.
        Assert.Equal(mails, Mails(standIn, owner));
        Assert.Equal(token, (await store.LoadOwnerStateAsync(owner))?.StorageToken);

        // Unlike Lock, LockAsync also deletes the persisted owner state, so a later resume finds
        // nothing to use.
        await StorageService.LockAsync();
        Assert.False(StorageService.IsUnlocked);
        Assert.Null(await store.LoadOwnerStateAsync(owner));
        Assert.False(await StorageService.TryResumeAsync(owner, Passphrase));

        // State with a real token string but an expiry one minute in the past must not resume.
        await store.StoreOwnerStateAsync(owner, new StorageOwnerState
        {
            OwnerId = owner, KdfSalt = [1, 2, 3], KdfIterations = 300000,
            StorageToken = token, StorageTokenExpiresAt = DateTime.UtcNow.AddMinutes(-1)
        });
        // The expired token is refused even though the passphrase is right.
        Assert.False(await StorageService.TryResumeAsync(owner, Passphrase));
        Assert.False(StorageService.IsUnlocked);
    }

    [Fact]
    public async Task ExpiredSessionLogsInAgainWithTheHeldAuthKey()
    {
        await using var standIn = await StandIn.StartAsync();
        var store = Use(standIn);
        const string owner = "expired@storage.test";
        await RegisterAndVerifyAsync(standIn, owner);
        Assert.True(await StorageService.SaveDataAsync("notes", [1]));
        var before = (await store.LoadOwnerStateAsync(owner))!.StorageToken;
        var mails = Mails(standIn, owner);

        // The server forgets the owner's sessions while the client still holds the old token.
        standIn.Center.ExpireStorageSessions(owner);
        // The save still succeeds without a mailed code. The next lines show that a new token with
        // a future expiry was persisted.
        Assert.True(await StorageService.SaveDataAsync("notes", [2]));
        Assert.Equal(new byte[] { 2 }, await StorageService.LoadDataAsync("notes"));
        Assert.Equal(mails, Mails(standIn, owner));
        var after = await store.LoadOwnerStateAsync(owner);
        Assert.NotEqual(before, after!.StorageToken);
        Assert.True(after.StorageTokenExpiresAt > DateTime.UtcNow);
        // Both saves landed on the same item, which is now at version 2.
        Assert.Equal(2, (await StorageService.ListDataAsync()).Single().Version);
    }
}
