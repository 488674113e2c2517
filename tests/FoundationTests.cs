using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Text;
using drarenix.Tools;

namespace drarenix.Tests;

public class LoggerTests
{
    [Fact]
    public void WritesBannerAndLevelsPausesAndRaisesErrors()
    {
        // A GUID file name under the temp folder keeps one run from reading another run's log.
        var path = Path.Combine(Path.GetTempPath(), "drarenix-tests", Guid.NewGuid() + ".log");
        var errors = new List<string>();
        // Kept in a variable so that finally can unsubscribe this same delegate; the event is
        // static and would otherwise keep filling this list during later tests.
        Action<string> onError = errors.Add;
        Logger.ErrorLogged += onError;
        try
        {
            // At Normal, the Trace message below falls under the threshold, which the
            // DoesNotContain check on "too verbose" relies on.
            Logger.LoggingLevel = LogLevel.Normal;
            Logger.Setup("LoggerTest", path);
            Logger.Log("too verbose", LogLevel.Trace);
            Logger.Log("first");
            // A message logged while paused must still reach the file, after "first" and before
            // "after continue". A message still held when Quit runs ("dropped") must not appear.
            Logger.Pause();
            Logger.Log("while paused");
            Logger.Continue();
            Logger.Log("after continue");
            // Writes an [Error] line with the context text and raises ErrorLogged with text that
            // carries the exception message; both are checked below.
            Logger.Logexception(new InvalidOperationException("boom"), "ctx");
            Logger.Pause();
            Logger.Log("dropped");
            Logger.Quit();
        }
        finally { Logger.ErrorLogged -= onError; Logger.Quit(); }

        var text = File.ReadAllText(path);
        Assert.Contains("************** LoggerTest running!", text);
        Assert.DoesNotContain("too verbose", text);
        // IndexOf gives -1 for missing text, so this check also fails when "while paused" or
        // "after continue" is absent.
        Assert.True(text.IndexOf("first") < text.IndexOf("while paused") && text.IndexOf("while paused") < text.IndexOf("after continue"));
        Assert.Contains("[Error] Exception: ctx", text);
        Assert.DoesNotContain("dropped", text);
        Assert.Contains(errors, e => e.Contains("boom"));
    }

    [Fact]
    public void ABareFileNameIsOpenedInTheWorkingFolder()
    {
        // Environment.CurrentDirectory is process-wide, which is tolerable only because this
        // assembly runs tests one at a time. The finally block puts it back.
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "drarenix-tests", Guid.NewGuid().ToString())).FullName;
        var previous = Environment.CurrentDirectory;
        Environment.CurrentDirectory = folder;
        try
        {
            // A name with no folder part must resolve against the current directory; the assertion
            // reads it back from that folder.
            Logger.Setup("BareName", "bare.log");
            Logger.Log("kept");
            Logger.Quit();
        }
        finally { Logger.Quit(); Environment.CurrentDirectory = previous; }

        Assert.Contains("kept", File.ReadAllText(Path.Combine(folder, "bare.log")));
    }
}

public class CompressionTests
{
    [Fact]
    public async Task StringsAndBytesRoundTrip()
    {
        // The two accented letters make the byte count differ from the character count: the
        // 13-character prefix takes 15 UTF-8 bytes, and with the 500 x's the total is 515.
        var text = "héllo wörld, " + new string('x', 500);
        var packed = CompressionLib.CompressString(text);
        // The Base64 payload starts with four bytes holding the uncompressed UTF-8 length, read
        // back with BitConverter; for this text that is 515.
        Assert.Equal(Encoding.UTF8.GetByteCount(text), BitConverter.ToInt32(Convert.FromBase64String(packed), 0));
        Assert.Equal(text, CompressionLib.DecompressString(packed));
        // Empty input maps to an empty string in both directions.
        Assert.Equal("", CompressionLib.CompressString(""));
        Assert.Equal("", CompressionLib.DecompressString(""));

        var data = Encoding.UTF8.GetBytes(text);
        Assert.Equal(data, CompressionLib.Decompress(CompressionLib.Compress(data)));
        Assert.Equal(data, await CompressionLib.DecompressAsync(await CompressionLib.CompressAsync(data)));
        // Pairing CompressAsync with the synchronous Decompress shows that both paths share one
        // byte format.
        Assert.Equal(data, CompressionLib.Decompress(await CompressionLib.CompressAsync(data)));
    }
}

public class AsyncObservableCollectionTests
{
    /// <summary>
    /// Queues posted callbacks instead of running them, so the test decides when they run and on
    /// which thread.
    /// </summary>
    private sealed class QueueContext : SynchronizationContext
    {
        public readonly ConcurrentQueue<(SendOrPostCallback, object?)> Posted = new();
        public override void Post(SendOrPostCallback d, object? state) => Posted.Enqueue((d, state));
    }

    [Fact]
    public void ChangesFromAnotherThreadAreRaisedOnTheCreatorsContext()
    {
        // Saved so that finally can restore the thread's previous context; otherwise QueueContext
        // would keep catching posts from later code on this thread.
        var previous = SynchronizationContext.Current;
        var context = new QueueContext();
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            // Built while QueueContext is current; changes made from other threads are expected to
            // be marshalled back through this context.
            var collection = new AsyncObservableCollection<int>();
            var raisedOn = new List<int>();
            collection.CollectionChanged += (_, e) => raisedOn.Add(Environment.CurrentManagedThreadId);

            // On the creating thread the event fires at once, so exactly one thread id is
            // recorded.
            collection.Add(1);
            Assert.Single(raisedOn);

            // An Add from another thread must not raise the event on that thread. raisedOn stays
            // at one entry, and a callback waits in the queue instead.
            var other = new Thread(() => collection.Add(2));
            other.Start();
            other.Join();
            Assert.Single(raisedOn);
            Assert.NotEmpty(context.Posted);

            // Draining the queue on the test thread runs the deferred notification, so both
            // recorded ids are this thread's.
            while (context.Posted.TryDequeue(out var post))
                post.Item1(post.Item2);
            Assert.Equal([Environment.CurrentManagedThreadId, Environment.CurrentManagedThreadId], raisedOn);
        }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }
    }
}

/// <summary>
/// An in-memory IInstallTokenStore. Its public Token field lets tests seed a token (LicensingTests
/// does) or read the one the provider saved.
/// </summary>
public sealed class MemoryTokenStore : IInstallTokenStore
{
    public string? Token;
    public Task<string?> LoadAsync() => Task.FromResult(Token);
    public Task SaveAsync(string token) { Token = token; return Task.CompletedTask; }
    public Task ClearAsync() { Token = null; return Task.CompletedTask; }
}

public class AppControlCenterServiceTests
{
    [Fact]
    public async Task UpdateCheckReportsNewerVersionsNewestFirst()
    {
        await using var standIn = await StandIn.StartAsync();
        standIn.UseForControlCenter();
        try
        {
            AppControlCenterService.VersionOverride = "1.0.0-beta+1";
            var update = await AppControlCenterService.CheckForUpdatesAsync();
            Assert.NotNull(update);
            Assert.Equal("1.2.0", update.LatestVersion.Version);
            Assert.Equal(["1.2.0", "1.1.0"], update.NewVersions.Select(v => v.Version));
            Assert.Equal(["Encrypted cloud storage"], update.LatestVersion.Changes);

            // On the newest version the check returns null, not an empty result.
            AppControlCenterService.VersionOverride = "1.2.0";
            Assert.Null(await AppControlCenterService.CheckForUpdatesAsync());

            // An empty BaseUrl also makes the check return null.
            AppControlCenterService.BaseUrl = "";
            AppControlCenterService.VersionOverride = "1.0.0";
            Assert.Null(await AppControlCenterService.CheckForUpdatesAsync());
        }
        finally { AppControlCenterService.VersionOverride = null!; }
    }

    [Fact]
    public async Task NotificationsAndMotdComeFromTheContent()
    {
        await using (var standIn = await StandIn.StartAsync())
        {
            standIn.UseForControlCenter();
            var items = await AppControlCenterService.GetNotificationsAsync();
            Assert.Equal([1, 2], items.Select(i => i.Id));
            Assert.Equal("2026-11-02", items[0].Date);
            Assert.Equal("Version 1.2.0 is out.", items[0].Text);

            var motd = await AppControlCenterService.GetMotdAsync();
            Assert.Equal("Welcome to the Control Center stand-in.", motd?.Text);
            Assert.Equal("/news/welcome", motd?.Url);
        }

        var noMotd = Path.GetTempFileName();
        File.WriteAllText(noMotd, """{ "apps": [ { "id": 1, "name": "A", "changelogs": [], "notifications": [] } ] }""");
        await using (var standIn = await StandIn.StartAsync(noMotd))
        {
            standIn.UseForControlCenter();
            Assert.Null(await AppControlCenterService.GetMotdAsync());
            Assert.Empty(await AppControlCenterService.GetNotificationsAsync());
        }
    }

    [Fact]
    public async Task EventsCarryTheInstallTokenSavedToTheStore()
    {
        await using var standIn = await StandIn.StartAsync();
        standIn.UseForControlCenter();
        var store = new MemoryTokenStore();
        // Installing the memory store before the first event lets the test see which token the
        // provider obtains and saves.
        InstallTokenProvider.Store = store;
        try
        {
            // With no app name, TrackEventAsync reports false.
            AppControlCenterService.EventAppName = "";
            Assert.False(await AppControlCenterService.TrackEventAsync("download"));

            AppControlCenterService.EventAppName = "TestApp";
            Assert.True(await AppControlCenterService.TrackEventAsync("download"));
            Assert.True(await AppControlCenterService.TrackEventAsync("export", new Dictionary<string, string> { ["format"] = "csv" }));
            Assert.True(await AppControlCenterService.TrackExceptionAsync(new InvalidOperationException("boom"), "while saving"));

            Assert.NotNull(store.Token);
            Assert.Equal(store.Token, InstallTokenProvider.Current);
            var posts = standIn.Center.Posts;
            Assert.Equal(["/wp-json/appcontrolcenter/v1/statistics/event", "/wp-json/appcontrolcenter/v1/telemetry/event", "/wp-json/appcontrolcenter/v1/telemetry/exception"],
                posts.Select(p => p.Path));
            Assert.All(posts, p => Assert.Equal(store.Token, p.InstallToken));
            Assert.Equal("csv", posts[1].Body.GetProperty("properties").GetProperty("format").GetString());
            // TrackExceptionAsync sends its context text as the Info property.
            Assert.Equal("while saving", posts[2].Body.GetProperty("properties").GetProperty("Info").GetString());

            // A restarted process reuses the saved token instead of asking for another.
            var saved = store.Token;
            InstallTokenProvider.ResetForTests();
            InstallTokenProvider.Store = store;
            await InstallTokenProvider.EnsureAsync();
            Assert.Equal(saved, InstallTokenProvider.Current);
            Assert.Equal(1, standIn.Center.InstallTokensIssued);
        }
        finally { AppControlCenterService.EventAppName = ""; }
    }
}
