/*
 * Wraps the device-sync endpoints around one HttpClient per instance. Each public method builds a
 * request with CreateRequest, attaches a snake_case JSON body where the endpoint takes one, and
 * passes it to SendRequestAsync, which parses the reply into a model class or throws. Group and
 * message calls act for the device whose DeviceToken is set. Pairing calls all address one session
 * path made from its session token. Nothing here copies a device token from a registration reply
 * into DeviceToken; the caller does that.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace drarenix.Tools.Sync;

/// <summary>
/// Client for the device-sync relay: groups, pairing sessions and the group's message stream.
/// Calls that act for an enrolled device send <see cref="DeviceToken"/> as a bearer token.
/// </summary>
public sealed class DeviceSyncClient
{
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;
    private readonly string _apiKey;
    private readonly JsonSerializerOptions _jsonOptions;

    public DeviceSyncClient(string baseUrl, string apiKey)
    {
        // Null, empty and whitespace-only URLs are rejected. The apiKey check below rejects only
        // null.
        if (string.IsNullOrWhiteSpace(baseUrl))
            throw new ArgumentException("Base URL cannot be empty.", nameof(baseUrl));

        // A base of "x/" becomes "x", so requests go to "x/wp-json/appcontrolcenter/v1/sync/...".
        _baseUrl = baseUrl.TrimEnd('/');
        _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
        // A single client with a 20-second timeout serves every call. A slower reply ends in
        // TaskCanceledException, not DeviceSyncApiException.
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        _jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
    }

    /// <summary>Sent as <c>Authorization: Bearer</c> when set.</summary>
    public string? DeviceToken { get; set; }

    // --- Group ---------------------------------------------------------------

    public async Task<DeviceRegistrationResult?> CreateGroupAsync(string deviceId, string deviceLabel, string ownerEmail)
    {
        using var request = CreateRequest(HttpMethod.Post, "/sync/groups");
        request.Content = JsonContent(new { device_id = deviceId, device_label = deviceLabel, owner_email = ownerEmail });
        // Returns the registration reply. Its DeviceToken is the value that later group and
        // message calls need in DeviceToken.
        return await SendRequestAsync<DeviceRegistrationResult>(request).ConfigureAwait(false);
    }

    public async Task VerifyGroupEmailAsync(string code)
    {
        using var request = CreateRequest(HttpMethod.Post, "/sync/groups/verify-email");
        request.Content = JsonContent(new { code });
        await SendRequestAsync<JsonElement>(request).ConfigureAwait(false);
    }

    public async Task ResendGroupEmailAsync()
    {
        using var request = CreateRequest(HttpMethod.Post, "/sync/groups/resend-email");
        // An empty object is posted rather than no body: serializing new { } yields "{}", so the
        // request still carries a JSON body.
        request.Content = JsonContent(new { });
        await SendRequestAsync<JsonElement>(request).ConfigureAwait(false);
    }

    // --- Pairing -------------------------------------------------------------

    public async Task<PairingStartResult?> StartPairingAsync(string initiatorPubKey)
    {
        using var request = CreateRequest(HttpMethod.Post, "/sync/pairing");
        request.Content = JsonContent(new { initiator_pub_key = initiatorPubKey });
        // The key string is sent unchanged. The reply gives the session token that every later
        // pairing call on either side puts in its path.
        return await SendRequestAsync<PairingStartResult>(request).ConfigureAwait(false);
    }

    public async Task<PairingStatusResult?> GetPairingStatusAsync(string sessionToken)
    {
        using var request = CreateRequest(HttpMethod.Get, Session(sessionToken));
        return await SendRequestAsync<PairingStatusResult>(request).ConfigureAwait(false);
    }

    public async Task DeliverWrappedKeyAsync(string sessionToken, string wrappedGroupKey)
    {
        using var request = CreateRequest(HttpMethod.Post, Session(sessionToken) + "/deliver");
        request.Content = JsonContent(new { wrapped_group_key = wrappedGroupKey });
        await SendRequestAsync<JsonElement>(request).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the initiator's public key, which the joiner needs in order to derive the same wrap
    /// key with SyncCryptography.DeriveWrapKey.
    /// </summary>
    public async Task<PairingJoinResult?> JoinPairingAsync(string sessionToken, string joinerPubKey)
    {
        using var request = CreateRequest(HttpMethod.Post, Session(sessionToken) + "/join");
        request.Content = JsonContent(new { joiner_pub_key = joinerPubKey });
        return await SendRequestAsync<PairingJoinResult>(request).ConfigureAwait(false);
    }

    public async Task<CollectKeyResult?> CollectWrappedKeyAsync(string sessionToken)
    {
        using var request = CreateRequest(HttpMethod.Get, Session(sessionToken) + "/collect");
        return await SendRequestAsync<CollectKeyResult>(request).ConfigureAwait(false);
    }

    public async Task<DeviceRegistrationResult?> FinalizePairingAsync(string sessionToken, string deviceId, string deviceLabel)
    {
        using var request = CreateRequest(HttpMethod.Post, Session(sessionToken) + "/finalize");
        request.Content = JsonContent(new { device_id = deviceId, device_label = deviceLabel });
        return await SendRequestAsync<DeviceRegistrationResult>(request).ConfigureAwait(false);
    }

    // --- Messages ------------------------------------------------------------

    /// <summary>Sends the ciphertext base64-encoded; returns the sequence the relay gave it.</summary>
    public async Task<long?> PublishMessageAsync(byte[] ciphertext, string contentType)
    {
        using var request = CreateRequest(HttpMethod.Post, "/sync/messages");
        // The ciphertext travels as base64 inside JSON: 30 bytes become a 40-character string.
        request.Content = JsonContent(new { ciphertext = Convert.ToBase64String(ciphertext), content_type = contentType });
        var result = await SendRequestAsync<PublishMessageResult>(request).ConfigureAwait(false);
        // Null both when the reply body is empty and when it has no seq.
        return result?.Seq;
    }

    public async Task<PollMessagesResult?> PollMessagesAsync(long afterSeq, int limit)
    {
        // Both numbers go straight into the query: afterSeq 41 and limit 100 give
        // "?after_seq=41&limit=100".
        using var request = CreateRequest(HttpMethod.Get, $"/sync/messages?after_seq={afterSeq}&limit={limit}");
        return await SendRequestAsync<PollMessagesResult>(request).ConfigureAwait(false);
    }

    public async Task AckMessagesAsync(long throughSeq)
    {
        using var request = CreateRequest(HttpMethod.Post, "/sync/messages/ack");
        request.Content = JsonContent(new { through_seq = throughSeq });
        await SendRequestAsync<JsonElement>(request).ConfigureAwait(false);
    }

    /// <summary>
    /// Escaping keeps the token a single path segment. The /deliver, /join, /collect and /finalize
    /// suffixes are appended after escaping, so they stay real path separators.
    /// </summary>
    private static string Session(string sessionToken) => "/sync/pairing/" + Uri.EscapeDataString(sessionToken);

    /// <summary>
    /// Uses default serializer options, so the anonymous members' snake_case names are sent as
    /// written.
    /// </summary>
    private static StringContent JsonContent(object payload) =>
        new(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

    /// <summary>
    /// Headers are fixed at build time. The install token comes from InstallTokenProvider.Current
    /// at this moment, and it is omitted while that value is empty.
    /// </summary>
    private HttpRequestMessage CreateRequest(HttpMethod method, string endpoint)
    {
        var request = new HttpRequestMessage(method, _baseUrl + "/wp-json/appcontrolcenter/v1" + endpoint);
        request.Headers.Add("X-ACC-Key", _apiKey);
        if (!string.IsNullOrEmpty(InstallTokenProvider.Current))
            request.Headers.Add("X-ACC-Install-Token", InstallTokenProvider.Current);
        if (!string.IsNullOrEmpty(DeviceToken))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", DeviceToken);
        request.Headers.Add("User-Agent", "DeviceSyncClient/1.0");
        return request;
    }

    /// <summary>
    /// Non-success statuses throw <see cref="DeviceSyncApiException"/>; an empty success body is
    /// default, a malformed one throws HttpRequestException.
    /// </summary>
    private async Task<T?> SendRequestAsync<T>(HttpRequestMessage request)
    {
        // Every await here and in the public methods uses ConfigureAwait(false), so continuations
        // do not resume on the caller's synchronization context.
        using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        // The body is read before the status check so BuildError can use an error reply's text.
        if (!response.IsSuccessStatusCode)
            throw BuildError(response.StatusCode, content);

        if (string.IsNullOrEmpty(content))
            return default;

        try
        {
            return JsonSerializer.Deserialize<T>(content, _jsonOptions);
        }
        catch (JsonException ex)
        {
            // This exception's StatusCode is null, which tells a malformed success body apart from
            // a DeviceSyncApiException.
            throw new HttpRequestException("Failed to parse API response.", ex);
        }
    }

    /// <summary>The message starts "API Error NNN:", then the server's error code or else the raw body.</summary>
    private DeviceSyncApiException BuildError(HttpStatusCode statusCode, string content)
    {
        try
        {
            // A 403 with {"error":"e1"} gives "API Error 403: e1". An empty body makes Deserialize
            // throw JsonException, so the catch yields "API Error 403: ".
            var error = JsonSerializer.Deserialize<ErrorResponse>(content, _jsonOptions);
            return new DeviceSyncApiException(statusCode, $"API Error {(int)statusCode}: {error?.Error ?? content}");
        }
        catch (JsonException)
        {
            return new DeviceSyncApiException(statusCode, $"API Error {(int)statusCode}: {content}");
        }
    }
}

/// <summary>A non-success reply of the device-sync relay; <see cref="HttpRequestException.StatusCode"/> holds its status.</summary>
public sealed class DeviceSyncApiException : HttpRequestException
{
    /// <summary>
    /// Unlike StorageApiException, it keeps no separate error code; the server's code survives only
    /// inside Message.
    /// </summary>
    public DeviceSyncApiException(HttpStatusCode statusCode, string message)
        : base(message, null, statusCode)
    {
    }
}
