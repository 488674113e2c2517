using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Serialization;
using Windows.ApplicationModel;

namespace drarenix.Tools;

#region API response models

/// <summary>
/// Response for GET /changelogs/{app_id}. Contains an array of versions.
/// </summary>
public sealed class ChangelogResponse
{
    [JsonPropertyName("changelogs")]
    public ChangelogItem[] Changelogs { get; set; } = Array.Empty<ChangelogItem>();
}

/// <summary>
/// Response for GET /notifications/{app_id}.
/// </summary>
public sealed class NotificationResponse
{
    [JsonPropertyName("notifications")]
    public NotificationItem[] Notifications { get; set; } = Array.Empty<NotificationItem>();
}

/// <summary>
/// Response shape for v1.1.0 GET /notifications/{app_id}. Contains the app sub-object plus a flat list of notification items.
/// </summary>
public sealed class AppNotificationResponse
{
    [JsonPropertyName("app")]
    public AppInfo App { get; set; } = new();

    [JsonPropertyName("notifications")]
    public AppNotificationItem[] Notifications { get; set; } = Array.Empty<AppNotificationItem>();
}

/// <summary>
/// Flat list item for v1.1.0 notifications.
/// </summary>
public sealed class AppNotificationItem
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("notification_date")]
    public DateTime NotificationDate { get; set; }

    /// <summary>
    /// Notification date formatted as yyyy-MM-dd.
    /// </summary>
    public string Date => NotificationDate.ToString("yyyy-MM-dd");

    [JsonPropertyName("text")]
    public string Text { get; set; } = "";
}

/// <summary>
/// Response for POST /statistics/event.
/// </summary>
public sealed class StatisticsResponse
{
    [JsonPropertyName("statistics")]
    public Dictionary<string, object> Statistics { get; set; } = new();
}

/// <summary>
/// Request for POST /statistics/event.
/// </summary>
public sealed class TrackEventRequest
{
    [JsonPropertyName("app")]
    public string App { get; set; } = "";

    [JsonPropertyName("event")]
    public string Event { get; set; } = "";
}

/// <summary>
/// Error response from API.
/// </summary>
public sealed class ErrorResponse
{
    [JsonPropertyName("error")]
    public string Error { get; set; } = "";
}

/// <summary>
/// The app sub-object of the v1.1.0 notification response.
/// </summary>
public sealed class AppInfo
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";
}

/// <summary>
/// Notification item of the older shape, which carries `date`.
/// </summary>
public sealed class NotificationItem
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("date")]
    public string Date { get; set; } = "";

    [JsonPropertyName("text")]
    public string Text { get; set; } = "";
}

/// <summary>
/// Site-wide Message of the Day.
/// </summary>
public sealed class MotdResult
{
    public string Text { get; set; } = "";
    public string? Url { get; set; }
}

/// <summary>
/// Request for POST /telemetry/event.
/// </summary>
public sealed class TelemetryEventRequest
{
    [JsonPropertyName("app")]
    public string App { get; set; } = "";

    [JsonPropertyName("event")]
    public string Event { get; set; } = "";

    [JsonPropertyName("level")]
    public string Level { get; set; } = "info";

    [JsonPropertyName("properties")]
    public Dictionary<string, string> Properties { get; set; } = new();

    [JsonPropertyName("app_version")]
    public string AppVersion { get; set; } = "";

    [JsonPropertyName("os")]
    public string Os { get; set; } = "";

    [JsonPropertyName("session_id")]
    public string SessionId { get; set; } = "";
}

/// <summary>
/// Request for POST /telemetry/exception.
/// </summary>
public sealed class TelemetryExceptionRequest
{
    [JsonPropertyName("app")]
    public string App { get; set; } = "";

    [JsonPropertyName("exception_type")]
    public string ExceptionType { get; set; } = "";

    [JsonPropertyName("message")]
    public string Message { get; set; } = "";

    [JsonPropertyName("stack_trace")]
    public string StackTrace { get; set; } = "";

    [JsonPropertyName("properties")]
    public Dictionary<string, string> Properties { get; set; } = new();

    [JsonPropertyName("app_version")]
    public string AppVersion { get; set; } = "";

    [JsonPropertyName("os")]
    public string Os { get; set; } = "";

    [JsonPropertyName("session_id")]
    public string SessionId { get; set; } = "";
}

/// <summary>
/// Response for POST /telemetry/event and /telemetry/exception.
/// </summary>
public sealed class TelemetryAckResponse
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
}

#endregion

/// <summary>
/// Static facade around <see cref="AppControlCenterClient"/> for the
/// common tool flows. Configure once at startup via <see cref="AppId"/>,
/// <see cref="BaseUrl"/>, and <see cref="ApiKey"/>.
/// </summary>
public static class AppControlCenterService
{
    /// <summary>
    /// Current app ID. Assign it at app startup.
    /// </summary>
    public static int AppId { get; set; }

    /// <summary>
    /// Current base URL. Assign it at app startup.
    /// </summary>
    public static string BaseUrl { get; set; } = "";

    /// <summary>
    /// Current API key. Assign it at app startup.
    /// </summary>
    public static string ApiKey { get; set; } = "";

    /// <summary>
    /// App name sent with statistics and telemetry events. Assign it at app startup.
    /// </summary>
    public static string EventAppName { get; set; } = "";

    #region Startup helpers

    /// <summary>
    /// Optional explicit application version passed through telemetry and update checks.
    /// If left empty, resolved from the package version or the assembly version.
    /// </summary>
    public static string VersionOverride { get; set; }

    public static string CurrentVersion
    {
        get
        {
            if (!string.IsNullOrEmpty(VersionOverride))
                return VersionOverride;

            try
            {
                // Package.Current throws when the process has no package identity. The empty catch
                // then falls through to the assembly version.
                var v = Package.Current.Id.Version;
                return $"{v.Major}.{v.Minor}.{v.Build}";
            }
            catch { }

            var v2 = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            if (v2 is not null) return $"{v2.Major}.{v2.Minor}.{v2.Build}";
            return "0.0.0";
        }
    }

    /// <summary>
    /// Checks whether a later version than the one installed is available.
    /// Returns the latest version record and all versions newer than the installed one, or <see langword="null"/>
    /// if the API is unreachable or there is no update.
    /// </summary>
    public static async Task<UpdateCheckResult?> CheckForUpdatesAsync()
    {
        // Requires AppId > 0 because the changelog endpoint is app-specific. An unconfigured
        // service returns null, the same as "no update".
        if (!IsConfigured()) return null;

        try
        {
            var client = new AppControlCenterClient(BaseUrl, ApiKey, AppId);
            var response = await client.GetChangelogAsync(CurrentVersion);
            var versions = response?.Versions;
            // versions[0] is reported as latest in the order received; nothing is sorted here. A
            // missing or empty list means no update.
            if (versions is not null && versions.Length > 0)
                return new UpdateCheckResult
                {
                    LatestVersion = versions[0],
                    NewVersions = versions
                };
        }
        catch (Exception ex)
        {
            // Failures are logged and collapse to null, so callers cannot tell an error apart from
            // being up to date.
            Logger.Log($"[ACC] Update check failed: {ex.Message}", LogLevel.Normal);
        }

        return null;
    }

    /// <summary>Result of an update check.</summary>
    public sealed class UpdateCheckResult
    {
        public required VersionInfo LatestVersion { get; init; }
        public required VersionInfo[] NewVersions { get; init; }
    }

    /// <summary>
    /// Fetches user-facing messages from the v1.1.0 API.
    /// </summary>
    public static async Task<AppNotificationItem[]> GetNotificationsAsync()
    {
        // Never returns null. Unconfigured, failed and empty responses all give an empty array.
        if (!IsConfigured()) return Array.Empty<AppNotificationItem>();

        try
        {
            var client = new AppControlCenterClient(BaseUrl, ApiKey, AppId);
            var response = await client.GetAppNotificationsAsync();
            return response?.Notifications ?? Array.Empty<AppNotificationItem>();
        }
        catch (Exception ex)
        {
            Logger.Log($"[ACC] Notification fetch failed: {ex.Message}", LogLevel.Normal);
            return Array.Empty<AppNotificationItem>();
        }
    }

    /// <summary>
    /// Fetches the site-wide MOTD. Returns <c>null</c> if none is configured.
    /// </summary>
    public static async Task<MotdResult?> GetMotdAsync()
    {
        if (!IsConfigured()) return null;

        try
        {
            var client = new AppControlCenterClient(BaseUrl, ApiKey, AppId);
            // The client returns null for most failures itself. This catch covers what escapes its
            // try, such as the constructor rejecting a whitespace-only BaseUrl that IsConfigured
            // lets through.
            return await client.GetMotdAsync();
        }
        catch (Exception ex)
        {
            Logger.Log($"[ACC] MOTD fetch failed: {ex.Message}", LogLevel.Normal);
            return null;
        }
    }

    #endregion

    #region Statistics

    /// <summary>
    /// Fire-and-forget event tracking. No-op when the API is not configured.
    /// Common events: "download", "install", "uninstall".
    /// </summary>
    public static void TrackEvent(string eventName) { _ = TrackEventAsync(eventName); }

    /// <summary>
    /// Event tracking with a reliable result for callers that wait for uninstall events before shutting down.
    /// </summary>
    public static async Task<bool> TrackEventAsync(string eventName)
    {
        // Returns false instead of throwing in every case, so the task discarded by TrackEvent
        // never faults.
        if (!IsEventTrackingConfigured()) return false;
        try
        {
            // Awaited before the client is built because CreateRequest reads
            // InstallTokenProvider.Current at request creation.
            await InstallTokenProvider.EnsureAsync();
            var client = new AppControlCenterClient(BaseUrl, ApiKey, AppId);
            await client.TrackEventAsync(EventAppName, eventName);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[ACC] TrackEvent '{eventName}' failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>
    /// Track a custom telemetry event with key/value properties.
    /// Fills app version, session ID and OS from the service settings.
    /// </summary>
    public static void TrackEvent(
        string eventName,
        IDictionary<string, string>? properties,
        string level = "info")
    {
        // TrackEvent("x") binds to the one-argument overload because properties has no default.
        // Pass null explicitly to reach this one.
        _ = TrackEventAsync(eventName, properties, level);
    }

    /// <summary>
    /// Variant with an awaitable result (useful for surfacing failures in a UI).
    /// </summary>
    public static async Task<bool> TrackEventAsync(
        string eventName,
        IDictionary<string, string>? properties,
        string level = "info")
    {
        if (!IsEventTrackingConfigured()) return false;
        try
        {
            await InstallTokenProvider.EnsureAsync();
            var client = new AppControlCenterClient(BaseUrl, ApiKey, AppId);
            // Properties are copied when the payload is built, after EnsureAsync completes. Caller
            // changes made after that point are not sent. Null becomes an empty map.
            await client.TrackTelemetryEventAsync(new TelemetryEventRequest
            {
                App = EventAppName,
                Event = eventName,
                Level = level,
                Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>()),
                AppVersion = CurrentVersion,
                Os = OsInfo,
                SessionId = SessionId
            });
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log($"[ACC] TrackEvent(props) '{eventName}' failed: {ex.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>
    /// Track an unhandled exception as a telemetry event (type=exception).
    /// </summary>
    public static void TrackException(
        Exception ex,
        string? additionalInfo,
        IDictionary<string, string>? properties = null)
    {
        _ = TrackExceptionAsync(ex, additionalInfo, properties);
    }

    /// <summary>
    /// Awaitable variant.
    /// </summary>
    public static async Task<bool> TrackExceptionAsync(
        Exception ex,
        string? additionalInfo,
        IDictionary<string, string>? properties = null)
    {
        // A null exception returns false rather than throwing.
        if (!IsEventTrackingConfigured() || ex is null) return false;
        try
        {
            await InstallTokenProvider.EnsureAsync();
            var merged = properties is null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(properties);
            // Sets the key "Info" and replaces any caller entry with that key.
            if (!string.IsNullOrEmpty(additionalInfo))
                merged["Info"] = additionalInfo;

            var client = new AppControlCenterClient(BaseUrl, ApiKey, AppId);
            // StackTrace carries ex.ToString(), which includes the type, message, inner exceptions
            // and stack, not only the trace.
            await client.TrackTelemetryExceptionAsync(new TelemetryExceptionRequest
            {
                App = EventAppName,
                ExceptionType = ex.GetType().FullName ?? ex.GetType().Name,
                Message = ex.Message,
                StackTrace = ex.ToString(),
                Properties = merged,
                AppVersion = CurrentVersion,
                Os = OsInfo,
                SessionId = SessionId
            });
            return true;
        }
        catch (Exception secondary)
        {
            Logger.Log($"[ACC] TrackException failed: {secondary.Message}", LogLevel.Normal);
            return false;
        }
    }

    /// <summary>Environment passed through to event telemetry.</summary>
    public static string OsInfo { get; set; } = "";

    /// <summary>Session identifier passed through to event telemetry.</summary>
    public static string SessionId { get; set; } = "";

    #endregion

    /// <summary>
    /// Unlike IsConfigured, this does not require AppId but does require EventAppName, since the
    /// tracking endpoints take no app id.
    /// </summary>
    private static bool IsEventTrackingConfigured()
        => !string.IsNullOrEmpty(BaseUrl) && !string.IsNullOrEmpty(ApiKey) && !string.IsNullOrEmpty(EventAppName);

    private static bool IsConfigured() =>
        !string.IsNullOrEmpty(BaseUrl) &&
        !string.IsNullOrEmpty(ApiKey) &&
        AppId > 0;
}
