/*
 * Sends telemetry to two sinks, an Application Insights TelemetryClient and
 * AppControlCenterService. StartupWithConnectionString creates the client, generates a session id
 * shared with the other sink and sends a Startup event. Each event, exception and metric call then
 * asks ConsentProvider first. AddAdditionalTags enriches the property maps with process bitness,
 * recorded features and provider tags. Shutdown sends a final event and flushes the client with a
 * two-second limit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace drarenix.Tools;
public static class Monitoring
{
  /// <summary>
  /// Null before a successful startup and after Shutdown; every send checks it, so calls made
  /// without it skip this sink.
  /// </summary>
  private static TelemetryClient? _appInsights;
  private static TelemetryConfiguration? _config;
  private static string _sessionId = "";

  public static Func<bool> ConsentProvider { get; set; } = () => true;

  static bool ConsentGiven()
  {
    // A provider that throws counts as refusal, so a broken consent check sends nothing.
    try { return ConsentProvider(); } catch { return false; }
  }

  public static void Startup(string ik, string appid)
  {
    StartupWithConnectionString(
      "InstrumentationKey=" + ik
        + ";IngestionEndpoint=https://germanywestcentral-1.in.applicationinsights.azure.com/"
        + ";LiveEndpoint=https://germanywestcentral.livediagnostics.monitor.azure.com/"
        + ";ApplicationId=" + appid,
      startupProps: new Dictionary<string, string> { { "appid", appid } });
  }

  public static void StartupWithConnectionString(string connectionString, Action<TelemetryConfiguration>? configure = null,
    IDictionary<string, string>? startupProps = null)
  {
    // If building the client threw, _appInsights stays null, so a later call runs again with a new
    // session id.
    if (_appInsights != null) return;

    var ver = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;

    // Set before the try block, so AppControlCenterService has them even if the client cannot be
    // built.
    _sessionId = Guid.NewGuid().ToString();
    AppControlCenterService.SessionId = _sessionId;
    AppControlCenterService.OsInfo = Environment.OSVersion.ToString();

    try
    {
      _config = TelemetryConfiguration.CreateDefault();
      _config.ConnectionString = connectionString;
      configure?.Invoke(_config);

      _appInsights = new(_config);
      _appInsights.Context.GlobalProperties["ai.session.id"] = _sessionId;
      _appInsights.Context.GlobalProperties["ai.application.ver"] = ver?.ToString() ?? string.Empty;
      _appInsights.Context.GlobalProperties["ai.device.os"] = AppControlCenterService.OsInfo;
      _appInsights.Context.GlobalProperties["culture"] = CultureInfo.CurrentUICulture.IetfLanguageTag;

      // Applies only if UserId is set before startup; Shutdown later stores it, or a fallback, as
      // ai.user.id.
      if (!string.IsNullOrEmpty(UserId))
        _appInsights.Context.User.Id = UserId;
    }
    catch (Exception)
    {
    }

    // Sent even when setup failed; SendAppEvent still forwards it to AppControlCenterService if
    // consent is given.
    SendAppEvent("Startup", startupProps ?? new Dictionary<string, string>());
  }

  public static void SendAppException(Exception exc, string? additionalinfo = null)
  {
    // Without consent nothing is logged either.
    if (exc == null || !ConsentGiven()) return;

    Logger.Log("App-Exception: " + additionalinfo + ": " + exc.Message, LogLevel.Normal);
    var tags = new Dictionary<string, string>();
    if (!string.IsNullOrEmpty(additionalinfo)) tags["Info"] = additionalinfo;
    AddAdditionalTags(tags);

    try { _appInsights?.TrackException(exc, tags); } catch { }
    AppControlCenterService.TrackException(exc, additionalinfo, tags);
  }

  public static bool SendAppEvent(string eventname, IDictionary<string, string> props)
  {
    if (!ConsentGiven())
    {
      Logger.Log("App-Event: " + eventname + " (transmission disabled by user)", LogLevel.Trace);
      return false;
    }

    Logger.Log("App-Event: " + eventname, LogLevel.Trace);
    // Writes into the caller's dictionary, so props keeps the added tags after the call.
    AddAdditionalTags(props);

    bool ai = false;
    try
    {
      if (_appInsights is not null) { _appInsights.TrackEvent(eventname, props); ai = true; }
    }
    catch (Exception)
    {
    }

    // The result reflects only Application Insights: true when a client existed and TrackEvent did
    // not throw.
    AppControlCenterService.TrackEvent(eventname, props, "info");
    return ai;
  }

  public static bool SendAppEvent(EventTelemetry ev)
  {
    // This overload sends only to Application Insights.
    if (!ConsentGiven()) return false;

    Logger.Log("App-Event: " + ev.Name, LogLevel.Trace);
    AddAdditionalTags(ev.Properties);

    try
    {
      _appInsights?.TrackEvent(ev);
      return _appInsights is not null;
    }
    catch (Exception)
    {
      return false;
    }
  }

  public static bool SendAppEvent(string eventname, string eventp1 = "", string eventp2 = "")
  {
    var props = new Dictionary<string, string>();
    // Empty arguments are left out, so SendAppEvent("X") sends neither key.
    if (!string.IsNullOrEmpty(eventp1)) props["eventp1"] = eventp1;
    if (!string.IsNullOrEmpty(eventp2)) props["eventp2"] = eventp2;
    return SendAppEvent(eventname, props);
  }

  static void AddAdditionalTags(IDictionary<string, string>? tags)
  {
    if (tags is null) return;

    tags["Is64Bit"] = Environment.Is64BitProcess.ToString();

    // The feature "Export" becomes the key "Export used" with the value "true".
    foreach (var feature in FeatureUsage.GetFeatures())
      tags[feature + " used"] = "true";

    if (AdditionalTagsProvider != null)
    {
      try
      {
        // Provider tags are written last and overwrite earlier keys; if the provider throws, the
        // tags already written stay.
        foreach (var kv in AdditionalTagsProvider())
          tags[kv.Key] = kv.Value;
      }
      catch { }
    }
  }

  public static string? UserId { get; set; }

  public static Func<IDictionary<string, string>>? AdditionalTagsProvider { get; set; }

  public static void TrackFeatureUsed(string feature)
  {
    SendAppEvent("Feature.Used", new Dictionary<string, string> { { "feature", feature } });
  }

  public static void TrackWindow(string window)
  {
    if (!ConsentGiven()) return;
    _appInsights?.TrackEvent("Window: " + window);
  }

  public static bool SendBenchmarkMetrics(
        string backendName,
        string collisionHandler,
        int totalBodies,
        int heavyBodies,
        int lightBodies,
        bool isGalaxyMode,
        double speedFactor,
        double avgStepMs,
        double achievedSpeedRatio,
        double drawTimeMs,
        double framesPerSecond,
        double dataBrowserPreviewTimeMs,
        double snapshotTimeMs,
        double uiUpdateTimeMs,
        double frameSetupTimeMs,
        double d3dRenderTimeMs,
        double liveViewTimeMs,
        double overlayTimeMs,
        double theta,
        string appVersion,
        int simScore = 0)
  {
    // Returns false before startup or without consent. Timings are sent as separate metrics, not
    // as event properties.
    if (_appInsights == null || !ConsentGiven()) return false;

    try
    {
      // SpeedFactor uses the invariant culture, so 1.5 is sent as "1.5" in every locale.
      var benchmarkTags = new Dictionary<string, string>
      {
        ["BackendName"] = backendName,
        ["CollisionHandler"] = collisionHandler,
        ["TotalBodies"] = totalBodies.ToString(),
        ["HeavyBodies"] = heavyBodies.ToString(),
        ["LightBodies"] = lightBodies.ToString(),
        ["IsGalaxyMode"] = isGalaxyMode.ToString(),
        ["SpeedFactor"] = speedFactor.ToString(System.Globalization.CultureInfo.InvariantCulture),
        ["AppVersion"] = appVersion
      };
      AddAdditionalTags(benchmarkTags);
      _appInsights.TrackEvent("SimBenchmark", benchmarkTags);

      // Each timing is its own metric, with no property set here linking it to the SimBenchmark
      // event.
      _appInsights.TrackMetric("AvgStepMs", avgStepMs);
      _appInsights.TrackMetric("AchievedSpeedRatio", achievedSpeedRatio);
      _appInsights.TrackMetric("DrawTimeMs", drawTimeMs);
      _appInsights.TrackMetric("FramesPerSecond", framesPerSecond);
      _appInsights.TrackMetric("DataBrowserPreviewTimeMs", dataBrowserPreviewTimeMs);
      _appInsights.TrackMetric("SnapshotTimeMs", snapshotTimeMs);
      _appInsights.TrackMetric("UiUpdateTimeMs", uiUpdateTimeMs);
      _appInsights.TrackMetric("FrameSetupTimeMs", frameSetupTimeMs);
      _appInsights.TrackMetric("D3DRenderTimeMs", d3dRenderTimeMs);
      _appInsights.TrackMetric("LiveViewTimeMs", liveViewTimeMs);
      _appInsights.TrackMetric("OverlayTimeMs", overlayTimeMs);
      _appInsights.TrackMetric("Theta", theta);
      _appInsights.TrackMetric("SimScore", simScore);

      return true;
    }
    catch
    {
      return false;
    }
  }

  public static async Task<bool> Shutdown()
  {
    // Becomes the result only when no Application Insights client exists.
    bool wroteLeaderboard = false;

    // Set before the final event is tracked, so that event carries it.
    if (_appInsights is not null)
      _appInsights.Context.GlobalProperties["ai.user.id"] = !string.IsNullOrEmpty(UserId)
        ? UserId
        : (Environment.UserName + Environment.MachineName).GetHashCode().ToString();

    // Without consent neither sink gets a Shutdown event, but the client is still flushed.
    if (ConsentGiven())
    {
      var props = new Dictionary<string, string>();
      AddAdditionalTags(props);
      _appInsights?.TrackEvent("Shutdown", props);
      wroteLeaderboard = await AppControlCenterService.TrackEventAsync("Shutdown", props, "info");
    }

    if (_appInsights is not null)
    {
      // If FlushAsync throws, the exception leaves Shutdown, and the client and configuration are
      // kept.
      var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(2));
      try
      {
        await _appInsights.FlushAsync(cts.Token);
        _config?.Dispose();
        _config = null;
        _appInsights = null;
        // True once a client existed and the flush returned, whatever AppControlCenterService
        // reported; clearing the fields lets a later startup run again.
        return true;
      }
      finally
      {
        cts?.Dispose();
      }
    }

    return wroteLeaderboard;
  }
}
