/*
 * Sends requests to the App Control Center REST API under the fixed /wp-json/appcontrolcenter/v1
 * prefix and turns the JSON replies into typed models. Each call builds its request through
 * CreateRequest, which adds the key, an optional install token and the user agent. Most calls then
 * go through SendRequestAsync, which either deserializes the body or throws HttpRequestException.
 * GetMotdAsync sends on its own and returns null on any failure instead of throwing. Changelog and
 * notification calls first check the app ID through EnsureAppId, while the MOTD and statistics
 * calls skip that check.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace drarenix.Tools;

/// <summary>
/// Full client for the App Control Center API.
/// </summary>
public sealed class AppControlCenterClient
{
    // One HttpClient for all instances: the service builds a client per call and none is disposed.
    private static readonly HttpClient SharedHttpClient = new();
    /// <summary>
    /// This always holds the shared static client, so disposing it here would break requests made
    /// by every other instance.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;
    private readonly string _apiKey;
    private readonly JsonSerializerOptions _jsonOptions;
    private readonly int _appId;

    public AppControlCenterClient(string baseUrl, string apiKey, int appId)
    {
        // Only baseUrl is checked for blank text, and apiKey only for null. appId is not checked
        // here, so calls that need no app ID still work when it is 0.
        if (string.IsNullOrWhiteSpace(baseUrl))
            throw new ArgumentException("Base URL cannot be empty.", nameof(baseUrl));

        // Trailing slashes are trimmed so the concatenation in CreateRequest does not produce a
        // double slash before wp-json; a base ending in "//" loses both slashes.
        _baseUrl = baseUrl.TrimEnd('/');
        _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
        _appId = appId;
        _httpClient = SharedHttpClient;
        // These options are used only when reading replies, with case-insensitive matching.
        // Request bodies are serialized with default options, so their JSON names come from the
        // JsonPropertyName attributes.
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
    }

    #region Changelogs

    /// <summary>
    /// Gets the full changelog. Returns versions as an array.
    /// </summary>
    public async Task<ChangelogItem> GetChangelogAsync()
    {
        EnsureAppId();
        using var request = CreateRequest(HttpMethod.Get, $"/changelogs/{_appId}");
        return await SendRequestAsync<ChangelogItem>(request);
    }

    /// <summary>
    /// Gets changelogs newer than the specified version.
    /// </summary>
    public async Task<ChangelogItem> GetChangelogAsync(string currentVersion)
    {
        EnsureAppId();
        if (string.IsNullOrEmpty(currentVersion))
            throw new ArgumentException("Current version cannot be empty.", nameof(currentVersion));

        // The version is escaped so characters such as '+' or '&' cannot break the query string;
        // for example, "1.2.0+beta" is sent as "1.2.0%2Bbeta".
        var encodedVersion = Uri.EscapeDataString(currentVersion);
        using var request = CreateRequest(HttpMethod.Get, $"/changelogs/{_appId}?version={encodedVersion}");
        return await SendRequestAsync<ChangelogItem>(request);
    }

    #endregion

    #region App notifications (v1.1.0)

    /// <summary>
    /// Gets the flat notification list (v1.1.0 shape:
    /// `{ app: AppInfo, notifications: [...] }`). Notifications use
    /// `notification_date` instead of `date`.
    /// </summary>
    public async Task<AppNotificationResponse> GetAppNotificationsAsync()
    {
        EnsureAppId();
        using var request = CreateRequest(HttpMethod.Get, $"/notifications/{_appId}");
        return await SendRequestAsync<AppNotificationResponse>(request);
    }

    #endregion

    #region MOTD (v1.1.0 — site-wide, not app-specific)

    /// <summary>
    /// Gets the site-wide Message of the Day. Returns <c>null</c> if no MOTD
    /// is configured or the request fails.
    /// </summary>
    public async Task<MotdResult?> GetMotdAsync()
    {
        using var request = CreateRequest(HttpMethod.Get, "/motd");

        try
        {
            // The request is sent directly rather than through SendRequestAsync, so error statuses
            // and exceptions become null instead of HttpRequestException.
            using var response = await _httpClient.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                return null;

            var body = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrWhiteSpace(body))
                return null;

            // Robust parse: server may return an array or a single object.
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;

            // A non-empty array yields its first element, and an empty array yields null. Any
            // other root is used as it is; if that root is a string or a number, TryGetProperty
            // throws, and the catch below turns that into null.
            JsonElement? firstObj = root.ValueKind switch
            {
                JsonValueKind.Array when root.GetArrayLength() > 0 => root[0],
                JsonValueKind.Array => (JsonElement?)null,
                _ => root
            };

            if (firstObj is not { } el) return null;

            // The names are tried in order, and the first one whose value is a string wins. For
            // example, {"message":5,"text":"Hi"} gives "Hi", because message is not a string.
            var text = TryGetString(el, "message", "text", "motd", "content");
            if (string.IsNullOrWhiteSpace(text)) return null;

            var url = TryGetString(el, "url", "link");

            return new MotdResult { Text = text, Url = url };
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Properties whose value is not a string are skipped. The result is null when no listed name
    /// matches.
    /// </summary>
    private static string? TryGetString(JsonElement el, params string[] names)
    {
        foreach (var n in names)
            if (el.TryGetProperty(n, out var v) && v.ValueKind == JsonValueKind.String)
                return v.GetString();
        return null;
    }

    #endregion

    #region Statistics

    /// <summary>
    /// Tracks a common event (download, install, uninstall).
    /// </summary>
    public async Task<StatisticsResponse> TrackEventAsync(string app, string eventName)
    {
        if (string.IsNullOrEmpty(app))
            throw new ArgumentException("App cannot be empty.", nameof(app));
        if (string.IsNullOrEmpty(eventName))
            throw new ArgumentException("Event name cannot be empty.", nameof(eventName));

        // No app ID check is made here, because the app is identified by name in the body.
        var request = new TrackEventRequest { App = app, Event = eventName };
        using var httpRequest = CreateRequest(HttpMethod.Post, "/statistics/event");
        httpRequest.Content = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
        return await SendRequestAsync<StatisticsResponse>(httpRequest);
    }

    /// <summary>
    /// Track a custom telemetry event with optional key/value properties.
    /// </summary>
    public async Task<TelemetryAckResponse> TrackTelemetryEventAsync(TelemetryEventRequest payload)
    {
        if (payload is null) throw new ArgumentNullException(nameof(payload));
        // Only Event is required; an empty App is sent as it is.
        if (string.IsNullOrEmpty(payload.Event))
            throw new ArgumentException("Event name cannot be empty.", nameof(payload));

        using var request = CreateRequest(HttpMethod.Post, "/telemetry/event");
        request.Content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
        return await SendRequestAsync<TelemetryAckResponse>(request);
    }

    /// <summary>
    /// Track an unhandled exception as a telemetry event (type=exception).
    /// </summary>
    public async Task<TelemetryAckResponse> TrackTelemetryExceptionAsync(TelemetryExceptionRequest payload)
    {
        if (payload is null) throw new ArgumentNullException(nameof(payload));

        using var request = CreateRequest(HttpMethod.Post, "/telemetry/exception");
        request.Content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
        return await SendRequestAsync<TelemetryAckResponse>(request);
    }

    #endregion

    private void EnsureAppId()
    {
        // The exception reports the field name as its parameter name, even though no parameter was
        // passed in.
        if (_appId <= 0)
            throw new ArgumentException("App ID must be greater than 0.", nameof(_appId));
    }

    private HttpRequestMessage CreateRequest(HttpMethod method, string endpoint)
    {
        var request = new HttpRequestMessage(method, _baseUrl + "/wp-json/appcontrolcenter/v1" + endpoint);
        request.Headers.Add("X-ACC-Key", _apiKey);
        // The token is read again on every request, and the header is left out while it is null or
        // empty.
        if (!string.IsNullOrEmpty(InstallTokenProvider.Current))
            request.Headers.Add("X-ACC-Install-Token", InstallTokenProvider.Current);
        request.Headers.Add("User-Agent", "AppControlCenterClient/1.0");
        return request;
    }

    /// <summary>
    /// The caller owns the request and disposes it through its own using statement.
    /// </summary>
    private async Task<T> SendRequestAsync<T>(HttpRequestMessage request)
    {
        try
        {
            using var response = await _httpClient.SendAsync(request);
            // The body is read before the status check so that an error message can include it.
            var content = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                try
                {
                    // An empty or non-JSON body makes Deserialize throw JsonException, and the
                    // catch below then reports the raw content. The HttpRequestException thrown
                    // here is not a JsonException, so it passes through that catch.
                    var error = JsonSerializer.Deserialize<ErrorResponse>(content, _jsonOptions);
                    throw new HttpRequestException($"API Error {(int)response.StatusCode}: {error?.Error ?? content}");
                }
                catch (JsonException)
                {
                    throw new HttpRequestException($"API Error {(int)response.StatusCode}: {content}");
                }
            }

            // A successful status with an empty body still counts as an error.
            if (string.IsNullOrEmpty(content))
                throw new HttpRequestException("Empty response from server.");

            return JsonSerializer.Deserialize<T>(content, _jsonOptions)!;
        }
        catch (HttpRequestException)
        {
            // Exceptions this method throws itself pass through unchanged, instead of being
            // wrapped again by the general catch below.
            throw;
        }
        catch (JsonException ex)
        {
            throw new HttpRequestException("Failed to parse API response.", ex);
        }
        catch (Exception ex)
        {
            // Anything else, such as a timeout's TaskCanceledException, is wrapped so that callers
            // only have to catch HttpRequestException.
            throw new HttpRequestException("An error occurred while communicating with the API.", ex);
        }
    }
}
