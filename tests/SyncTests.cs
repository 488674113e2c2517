/*
 * Tests device sync through the static DeviceSyncService against a StandIn server. The tests cover
 * creating a solo group and verifying its owner email, and pairing a second device by QR code and
 * a six-digit security code. They also cover declining that code, and publishing, polling and
 * acknowledging changes. Each device is a logical group key ("a", "b") in one shared in-memory key
 * store, so both sides of a pairing run in one process. StartAsync resets the service's static
 * settings for each test, and PairAsync sets the scanner only once device A has produced a QR.
 */
using System.Text;
using drarenix.Tools.Sync;

namespace drarenix.Tests;

public class SyncTests
{
    /// <summary>
    /// The owner email for groups that ask for verification; the server's outbox is searched by
    /// this address.
    /// </summary>
    private const string Owner = "owner@example.com";

    /// <summary>Both devices' secrets, each under its own logical group key.</summary>
    private sealed class MemoryKeyStore : ISyncKeyStore
    {
        /// <summary>
        /// Storing under an existing key replaces the secret; loading an unknown key gives null.
        /// </summary>
        private readonly Dictionary<string, SyncGroupSecret> _secrets = [];
        public Task StoreGroupSecretAsync(string key, SyncGroupSecret secret) { _secrets[key] = secret; return Task.CompletedTask; }
        public Task<SyncGroupSecret?> LoadGroupSecretAsync(string key) => Task.FromResult(_secrets.GetValueOrDefault(key));
        public Task DeleteGroupSecretAsync(string key) { _secrets.Remove(key); return Task.CompletedTask; }
        public Task<IReadOnlyList<string>> ListKnownGroupIdsAsync() => Task.FromResult<IReadOnlyList<string>>([.. _secrets.Keys]);
    }

    /// <summary>The camera of the joining device, seeing the QR the other device shows.</summary>
    private sealed class Scanner(string text) : IQrScanner
    {
        /// <summary>
        /// Returns the same text for every scan and ignores cancellation.
        /// </summary>
        public Task<string?> ScanAsync(CancellationToken cancellationToken = default) => Task.FromResult<string?>(text);
    }

    private static async Task<StandIn> StartAsync()
    {
        var standIn = await StandIn.StartAsync();
        standIn.UseForControlCenter();
        DeviceSyncService.BaseUrl = standIn.Url;
        DeviceSyncService.ApiKey = standIn.ApiKey;
        DeviceSyncService.AppId = 1;
        DeviceSyncService.KeyStore = new MemoryKeyStore();
        // Cleared so that no scanner from an earlier test is left set.
        DeviceSyncService.QrScanner = null;
        return standIn;
    }

    private static Task<SyncGroupSecret?> Secret(string key) => DeviceSyncService.KeyStore!.LoadGroupSecretAsync(key);

    /// <summary>Device A (group key "a") adds device B (group key "b"); both sides run concurrently.</summary>
    private static async Task<(PairingCompletionResult A, PairingCompletionResult B, string? SasA, string? SasB)> PairAsync(
        bool aConfirms = true, bool bConfirms = true, int bTimeoutSeconds = 30)
    {
        // Device A starts the pairing. The result carries the scan URI that B reads and the
        // session token that A waits on.
        var qr = await DeviceSyncService.BeginAddDeviceAsync("a", "A");
        Assert.NotNull(qr);
        DeviceSyncService.QrScanner = new Scanner(qr.ScanUri);
        string? sasA = null, sasB = null;
        // A's timeout is fixed at 30 seconds while B's is a parameter, so a test can make B give
        // up sooner.
        using var timeoutA = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        using var timeoutB = new CancellationTokenSource(TimeSpan.FromSeconds(bTimeoutSeconds));
        // Both calls start before either is awaited, because each side waits on the other. Each
        // callback records the code shown to it and answers with the configured choice.
        var join = DeviceSyncService.JoinViaQrAsync("b", "B", (sas, _) => { sasB = sas; return Task.FromResult(bConfirms); }, timeoutB.Token);
        var wait = DeviceSyncService.WaitForPairingCompletionAsync(qr.SessionToken, (sas, _) => { sasA = sas; return Task.FromResult(aConfirms); }, timeoutA.Token);
        // Both tasks are already running, so awaiting A's first cannot block B.
        return (await wait, await join, sasA, sasB);
    }

    [Fact]
    public async Task CreatesSoloGroupAndVerifiesOwnerEmail()
    {
        await using var standIn = await StartAsync();
        Assert.True(await DeviceSyncService.CreateSoloGroupAsync("a", "A", Owner));
        // A second create for the same group key returns false.
        Assert.False(await DeviceSyncService.CreateSoloGroupAsync("a", "A", Owner));
        Assert.True(await DeviceSyncService.IsInGroupAsync("a"));
        Assert.False(await DeviceSyncService.IsInGroupAsync("b"));

        var code = standIn.LastCode(Owner);
        // Picks a code that cannot be the mailed one: 111111 if the mail holds 000000, otherwise
        // 000000.
        Assert.False(await DeviceSyncService.VerifySyncGroupEmailAsync("a", code == "000000" ? "111111" : "000000"));
        Assert.True(await DeviceSyncService.VerifySyncGroupEmailAsync("a", code));

        // Resend mails a new code, which makes two mails to the owner, and the newest one
        // verifies.
        Assert.True(await DeviceSyncService.ResendSyncGroupEmailAsync("a"));
        Assert.Equal(2, standIn.Center.Outbox.Count(m => m.To == Owner));
        Assert.True(await DeviceSyncService.VerifySyncGroupEmailAsync("a", standIn.LastCode(Owner)));

        // A group without an owner email has nothing to resend.
        Assert.True(await DeviceSyncService.CreateSoloGroupAsync("b", "B"));
        Assert.False(await DeviceSyncService.ResendSyncGroupEmailAsync("b"));
    }

    [Fact]
    public async Task PairsNewDeviceByQrAndSecurityCode()
    {
        await using var standIn = await StartAsync();
        Assert.True(await DeviceSyncService.CreateSoloGroupAsync("a", "A"));

        var (a, b, sasA, sasB) = await PairAsync();
        Assert.True(a.Ok, a.Error);
        Assert.True(b.Ok, b.Error);
        // Both devices show the same six-digit code.
        Assert.Matches("^[0-9]{6}$", sasA);
        Assert.Equal(sasA, sasB);
        var secretA = (await Secret("a"))!;
        var secretB = (await Secret("b"))!;
        // B gets A's group key but its own device token, and its stored device id matches the one
        // pairing reported.
        Assert.Equal(secretA.GroupKey, secretB.GroupKey);
        Assert.Equal(b.DeviceId, secretB.DeviceId);
        Assert.NotEqual(secretA.DeviceToken, secretB.DeviceToken);
        Assert.Equal(1, secretB.AppId);

        // Garbage and foreign URIs are not pairing codes.
        foreach (var text in new[] { "hello", "https://example.com/pair?app=1&session=x", "drarenix-sync://pair?app=1" })
        {
            DeviceSyncService.QrScanner = new Scanner(text);
            var r = await DeviceSyncService.JoinViaQrAsync("c", "C", (_, _) => Task.FromResult(true));
            Assert.Equal((false, "Invalid or unrecognized QR code."), (r.Ok, r.Error));
        }
        Assert.False(await DeviceSyncService.IsInGroupAsync("c"));
    }

    [Fact]
    public async Task DecliningTheSecurityCodeDeliversNoKey()
    {
        await using var standIn = await StartAsync();
        Assert.True(await DeviceSyncService.CreateSoloGroupAsync("a", "A"));

        // A declines: B, having confirmed, waits for a key that never comes until its timeout.
        var (a, b, _, _) = await PairAsync(aConfirms: false, bTimeoutSeconds: 5);
        Assert.False(a.Ok);
        Assert.Contains("not confirmed", a.Error);
        Assert.Equal((false, "Pairing was cancelled or timed out."), (b.Ok, b.Error));
        Assert.False(await DeviceSyncService.IsInGroupAsync("b"));

        // B declines: it never collects the key, so it joins no group.
        (a, b, _, _) = await PairAsync(bConfirms: false);
        Assert.False(b.Ok);
        Assert.Contains("not confirmed", b.Error);
        Assert.False(await DeviceSyncService.IsInGroupAsync("b"));
    }

    [Fact]
    public async Task PublishesPollsAndAcknowledgesChanges()
    {
        await using var standIn = await StartAsync();
        Assert.True(await DeviceSyncService.CreateSoloGroupAsync("a", "A"));
        var (a, b, _, _) = await PairAsync();
        Assert.True(a.Ok && b.Ok);

        Assert.True(await DeviceSyncService.PublishChangeAsync("a", Encoding.UTF8.GetBytes("one"), "settings"));
        Assert.True(await DeviceSyncService.PublishChangeAsync("a", Encoding.UTF8.GetBytes("two")));

        // B gets both changes in seq order. The given content type is kept, and app-data is used
        // when none is given.
        var poll = await DeviceSyncService.PollChangesAsync("b");
        Assert.False(poll.ResyncRequired);
        Assert.Equal([("one", "settings", 1L), ("two", "app-data", 2L)],
            poll.Changes.Select(c => (Encoding.UTF8.GetString(c.Plaintext), c.ContentType, c.Seq)));
        // A is never returned its own changes.
        Assert.Empty((await DeviceSyncService.PollChangesAsync("a")).Changes);

        // Acknowledging through seq 2 leaves nothing pending for B.
        Assert.True(await DeviceSyncService.AcknowledgeChangesAsync("b", 2));
        Assert.Empty((await DeviceSyncService.PollChangesAsync("b")).Changes);

        // A receives B's change but not its own.
        Assert.True(await DeviceSyncService.PublishChangeAsync("b", Encoding.UTF8.GetBytes("three")));
        Assert.Equal(["three"], (await DeviceSyncService.PollChangesAsync("a")).Changes.Select(c => Encoding.UTF8.GetString(c.Plaintext)));

        // Seqs 4-6 with two retained: B at 2 fell out of the window; at 4 it is just inside.
        standIn.Center.SyncRetainedMessages = 2;
        for (var i = 4; i <= 6; i++)
            Assert.True(await DeviceSyncService.PublishChangeAsync("a", Encoding.UTF8.GetBytes("m" + i)));
        poll = await DeviceSyncService.PollChangesAsync("b");
        // B acknowledged 2, so it needs seq 3 next, but only 5 and 6 are retained. The poll asks
        // for a resync and returns no changes.
        Assert.True(poll.ResyncRequired);
        Assert.Empty(poll.Changes);
        // After acknowledging 4, B needs 5 onward, and both 5 and 6 are still held.
        Assert.True(await DeviceSyncService.AcknowledgeChangesAsync("b", 4));
        poll = await DeviceSyncService.PollChangesAsync("b");
        Assert.False(poll.ResyncRequired);
        Assert.Equal([5L, 6L], poll.Changes.Select(c => c.Seq));

        // A device token the relay does not know is a dead end, not a transient failure.
        await DeviceSyncService.KeyStore!.StoreGroupSecretAsync("x", new SyncGroupSecret
        {
            DeviceToken = "not-a-device", GroupKey = SyncCryptography.GenerateGroupKey(), DeviceId = "x", AppId = 1
        });
        // The unknown token is reported as CredentialsInvalid, separately from ResyncRequired,
        // while B's valid credentials still poll normally.
        poll = await DeviceSyncService.PollChangesAsync("x");
        Assert.True(poll.CredentialsInvalid);
        Assert.False(poll.ResyncRequired);
        Assert.False((await DeviceSyncService.PollChangesAsync("b")).CredentialsInvalid);
    }
}
