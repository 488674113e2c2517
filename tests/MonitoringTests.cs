/*
 * Drives the static Monitoring API against a StandIn server. With consent, events and exceptions
 * must reach both the control-center telemetry endpoints and the ingestion endpoint. Without
 * consent, nothing may be sent. Both tests change shared static settings and restore them in
 * finally, because later tests see the same values.
 */
using drarenix.Tools;

namespace drarenix.Tests;

public class MonitoringTests
{
    /// <summary>
    /// Each call makes a new random instrumentation key and points ingestion at this server's URL.
    /// </summary>
    private static string ConnectionString(StandIn standIn) =>
        $"InstrumentationKey={Guid.NewGuid()};IngestionEndpoint={standIn.Url}/";

    [Fact]
    public async Task EventsReachIngestionAndTheApi()
    {
        await using var standIn = await StandIn.StartAsync();
        standIn.UseForControlCenter();
        AppControlCenterService.EventAppName = "TestApp";
        try
        {
            Monitoring.StartupWithConnectionString(ConnectionString(standIn));
            Monitoring.SendAppEvent("Opened", "first");
            FeatureUsage.AddFeature("Export");
            Monitoring.TrackFeatureUsed("Export");
            Monitoring.SendAppException(new InvalidOperationException("boom"), "while saving");
            // Sends can still be in flight after Shutdown completes, so the check below polls
            // instead of asserting at once.
            Assert.True(await Monitoring.Shutdown());

            // Four events are expected: Opened, Feature.Used for Export (registered with
            // FeatureUsage before it is tracked), and Startup and Shutdown from the lifecycle
            // calls.
            await StandIn.WaitUntil(() => standIn.Center.Posts.Count(p => p.Path.EndsWith("/telemetry/event")) >= 4
                && standIn.Center.Posts.Any(p => p.Path.EndsWith("/telemetry/exception")));
            var events = standIn.Center.Posts.Where(p => p.Path.EndsWith("/telemetry/event"))
                .Select(p => p.Body.GetProperty("event").GetString()).ToList();
            // Order() sorts the names, so the order in which the posts arrived does not matter.
            Assert.Equal(["Feature.Used", "Opened", "Shutdown", "Startup"], events.Order());

            var ingested = string.Join("\n", standIn.Center.Ingested);
            Assert.Contains("\"Opened\"", ingested);
            Assert.Contains("\"Feature.Used\"", ingested);
            // In ingested telemetry, the feature appears as a property named after it with the
            // string value true.
            Assert.Contains("\"Export used\":\"true\"", ingested);
            Assert.Contains("boom", ingested);
            Assert.Contains("\"Shutdown\"", ingested);
        }
        finally { AppControlCenterService.EventAppName = ""; }
    }

    [Fact]
    public async Task WithoutConsentNothingIsSent()
    {
        await using var standIn = await StandIn.StartAsync();
        standIn.UseForControlCenter();
        AppControlCenterService.EventAppName = "TestApp";
        Monitoring.ConsentProvider = () => false;
        try
        {
            Monitoring.StartupWithConnectionString(ConnectionString(standIn));
            Assert.False(Monitoring.SendAppEvent("Opened"));
            Monitoring.TrackFeatureUsed("Export");
            Monitoring.SendAppException(new InvalidOperationException("boom"));
            // Benchmark metrics are refused as well and return false.
            Assert.False(Monitoring.SendBenchmarkMetrics("cpu", "none", 10, 2, 8, false, 1, 5, 1, 3, 60, 0, 0, 1, 1, 2, 0, 0, 0.5, "1.0.0"));
            await Monitoring.Shutdown();
            // There is no positive signal to wait for here, so a fixed pause gives any stray
            // fire-and-forget send time to arrive before emptiness is checked.
            await Task.Delay(300);
            Assert.Empty(standIn.Center.Posts);
            Assert.Empty(standIn.Center.Ingested);
        }
        finally
        {
            // Consent is set back to true because later tests share the static provider.
            Monitoring.ConsentProvider = () => true;
            AppControlCenterService.EventAppName = "";
        }
    }
}
