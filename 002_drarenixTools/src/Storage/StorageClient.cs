/*
 * Wraps the storage endpoints of the app-control-center API around one HttpClient per instance.
 * Each public method builds a request with CreateRequest, attaches a snake_case JSON body where
 * the endpoint takes one, and passes it to SendRequestAsync. SendRequestAsync either parses the
 * reply into one of the result classes below or throws. Two credentials go out with every request
 * when they are set: the process-wide install token from InstallTokenProvider.Current, and this
 * instance's StorageToken. Nothing here copies a token from a login or verification reply into
 * StorageToken; the caller does that.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace drarenix.Tools.Storage;

/// <summary>
/// HTTP client for encrypted storage: owner registration, login with the derived auth key, email
/// verification and the item calls. It only ever sends the auth key and ciphertext. Every failure
/// surfaces as an exception.
/// </summary>
public sealed class StorageClient
{
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;
    private readonly string _apiKey;
    /// <summary>
    /// Matching is case-insensitive, so a reply key spelled "Storage_Token" still fills
    /// StorageLoginResult.StorageToken.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions;

    public StorageClient(string baseUrl, string apiKey)
    {
        // Null, empty and whitespace-only URLs are rejected here. The apiKey check below rejects
        // only null, so an empty key passes.
        if (string.IsNullOrWhiteSpace(baseUrl))
            throw new ArgumentException("Base URL cannot be empty.", nameof(baseUrl));

        // Trailing slashes are removed so the endpoint path can be appended directly: a base of
        // "x/" becomes "x", and requests go to "x/wp-json/appcontrolcenter/v1/storage/...".
        _baseUrl = baseUrl.TrimEnd('/');
        _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
        // A single client with a 20-second timeout serves every call of this instance. A slower
        // reply ends in TaskCanceledException, not StorageApiException.
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        _jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
    }

    /// <summary>The session sent as a Bearer token when set, login included (the server renews a session it issued).</summary>
    public string? StorageToken { get; set; }

    /// <summary>
    /// The reply is read as a JsonElement and discarded. The call matters only for its effect on
    /// the server, and a non-success status still throws.
    /// </summary>
    public async Task RegisterOwnerAsync(string ownerId, string kdfSaltBase64, int kdfIterations, string authKeyBase64)
    {
        using var request = CreateRequest(HttpMethod.Post, "/storage/register");
        request.Content = JsonContent(new
        {
            owner_id = ownerId,
            kdf_salt = kdfSaltBase64,
            kdf_iterations = kdfIterations,
            auth_key = authKeyBase64
        });
        await SendRequestAsync<JsonElement>(request);
    }

    /// <summary>
    /// An empty success body gives null. Any non-success status arrives as a StorageApiException,
    /// with the server's error field in ErrorCode.
    /// </summary>
    public async Task<StorageLoginResult?> LoginAsync(string ownerId, string authKeyBase64)
    {
        using var request = CreateRequest(HttpMethod.Post, "/storage/login");
        request.Content = JsonContent(new { owner_id = ownerId, auth_key = authKeyBase64 });
        return await SendRequestAsync<StorageLoginResult>(request);
    }

    /// <summary>Null when the server does not know the owner (404).</summary>
    public async Task<StorageSaltResult?> GetSaltAsync(string ownerId)
    {
        using var request = CreateRequest(HttpMethod.Post, "/storage/salt");
        request.Content = JsonContent(new { owner_id = ownerId });
        try
        {
            // Only a 404 StorageApiException becomes null. A malformed body throws a plain
            // HttpRequestException, which this filter does not match, so that error and every
            // other status propagate.
            return await SendRequestAsync<StorageSaltResult>(request);
        }
        catch (StorageApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the same StorageLoginResult shape as LoginAsync, so its StorageToken can serve as
    /// the session in the same way.
    /// </summary>
    public async Task<StorageLoginResult?> VerifyEmailAsync(string ownerId, string code)
    {
        using var request = CreateRequest(HttpMethod.Post, "/storage/verify-email");
        request.Content = JsonContent(new { owner_id = ownerId, code });
        return await SendRequestAsync<StorageLoginResult>(request);
    }

    public async Task ResendVerificationAsync(string ownerId, string authKeyBase64)
    {
        using var request = CreateRequest(HttpMethod.Post, "/storage/resend-verification");
        request.Content = JsonContent(new { owner_id = ownerId, auth_key = authKeyBase64 });
        await SendRequestAsync<JsonElement>(request);
    }

    /// <summary>
    /// The ciphertext travels as base64 inside JSON, so the string is about four thirds of the byte
    /// count: 300 bytes become 400 characters.
    /// </summary>
    public async Task<StoragePutResult?> PutItemAsync(string dataKey, byte[] ciphertext, string contentType)
    {
        using var request = CreateRequest(HttpMethod.Put, ItemPath(dataKey));
        request.Content = JsonContent(new { ciphertext = Convert.ToBase64String(ciphertext), content_type = contentType });
        return await SendRequestAsync<StoragePutResult>(request);
    }

    public async Task<StorageGetResult?> GetItemAsync(string dataKey)
    {
        using var request = CreateRequest(HttpMethod.Get, ItemPath(dataKey));
        return await SendRequestAsync<StorageGetResult>(request);
    }

    public async Task<StorageListResult?> ListItemsAsync()
    {
        using var request = CreateRequest(HttpMethod.Get, "/storage/items");
        return await SendRequestAsync<StorageListResult>(request);
    }

    public async Task DeleteItemAsync(string dataKey)
    {
        using var request = CreateRequest(HttpMethod.Delete, ItemPath(dataKey));
        await SendRequestAsync<JsonElement>(request);
    }

    /// <summary>
    /// Escaping keeps the key a single path segment: "notes/a b" is sent as "notes%2Fa%20b".
    /// </summary>
    private static string ItemPath(string dataKey) => "/storage/items/" + Uri.EscapeDataString(dataKey);

    /// <summary>
    /// Uses default serializer options, so the anonymous objects' member names, such as owner_id,
    /// are the wire names exactly as written. _jsonOptions is used only for reading replies.
    /// </summary>
    private static StringContent JsonContent(object payload) =>
        new(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

    /// <summary>
    /// Headers are fixed when the request is built. The install token is read from
    /// InstallTokenProvider.Current at this moment, so it is absent until EnsureAsync has stored
    /// one. A later change to StorageToken does not reach a request that already exists.
    /// </summary>
    private HttpRequestMessage CreateRequest(HttpMethod method, string endpoint)
    {
        var request = new HttpRequestMessage(method, _baseUrl + "/wp-json/appcontrolcenter/v1" + endpoint);
        request.Headers.Add("X-ACC-Key", _apiKey);
        if (!string.IsNullOrEmpty(InstallTokenProvider.Current))
            request.Headers.Add("X-ACC-Install-Token", InstallTokenProvider.Current);
        if (!string.IsNullOrEmpty(StorageToken))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", StorageToken);
        request.Headers.Add("User-Agent", "StorageClient/1.0");
        return request;
    }

    /// <summary>
    /// The body is read as text before the status is checked, so an error reply's content can feed
    /// BuildError. A successful empty body gives default: null for the result classes, and a
    /// default JsonElement for the calls that ignore the reply.
    /// </summary>
    private async Task<T?> SendRequestAsync<T>(HttpRequestMessage request)
    {
        using var response = await _httpClient.SendAsync(request);
        var responseContent = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
            throw BuildError(response.StatusCode, responseContent);

        if (string.IsNullOrEmpty(responseContent))
            return default;

        try
        {
            return JsonSerializer.Deserialize<T>(responseContent, _jsonOptions);
        }
        catch (JsonException ex)
        {
            throw new HttpRequestException("Failed to parse API response.", ex);
        }
    }

    /// <summary>
    /// The server's "error" field feeds both ErrorCode and the message: a 409 with
    /// {"error":"bad_code"} gives "API Error 409: bad_code". A body that is not a JSON object, an
    /// empty one included, reaches the catch and yields the raw text with a null ErrorCode.
    /// </summary>
    private StorageApiException BuildError(HttpStatusCode statusCode, string content)
    {
        try
        {
            var errorResponse = JsonSerializer.Deserialize<StorageErrorResponse>(content, _jsonOptions);
            return new StorageApiException(statusCode, errorResponse?.Error,
                $"API Error {(int)statusCode}: {errorResponse?.Error ?? content}");
        }
        catch (JsonException)
        {
            return new StorageApiException(statusCode, null, $"API Error {(int)statusCode}: {content}");
        }
    }
}

/// <summary>
/// ExpiresAt is nullable, so a reply without expires_at still parses. StorageToken becomes empty
/// rather than null when its key is missing.
/// </summary>
public sealed class StorageLoginResult
{
    [JsonPropertyName("storage_token")]
    public string StorageToken { get; set; } = "";

    [JsonPropertyName("expires_at")]
    public DateTime? ExpiresAt { get; set; }
}

/// <summary>
/// KdfIterations stays 0 when the reply omits it, and Rfc2898DeriveBytes.Pbkdf2 rejects an
/// iteration count of 0.
/// </summary>
public sealed class StorageSaltResult
{
    [JsonPropertyName("kdf_salt")]
    public string KdfSalt { get; set; } = "";

    [JsonPropertyName("kdf_iterations")]
    public int KdfIterations { get; set; }
}

public sealed class StoragePutResult
{
    [JsonPropertyName("data_key")]
    public string DataKey { get; set; } = "";

    [JsonPropertyName("version")]
    public int Version { get; set; }
}

public sealed class StorageGetResult
{
    /// <summary>Base64 of the nonce, ciphertext and tag as SyncCryptography.Encrypt wrote them.</summary>
    [JsonPropertyName("ciphertext")]
    public string Ciphertext { get; set; } = "";

    [JsonPropertyName("content_type")]
    public string ContentType { get; set; } = "";

    [JsonPropertyName("version")]
    public int Version { get; set; }
}

public sealed class StorageListEntry
{
    [JsonPropertyName("data_key")]
    public string DataKey { get; set; } = "";

    [JsonPropertyName("content_type")]
    public string ContentType { get; set; } = "";

    [JsonPropertyName("size_bytes")]
    public long SizeBytes { get; set; }

    [JsonPropertyName("version")]
    public int Version { get; set; }

    [JsonPropertyName("updated_at")]
    public DateTime UpdatedAt { get; set; }
}

/// <summary>
/// Items starts as an empty array, so a reply without an items key lists nothing instead of giving
/// null.
/// </summary>
public sealed class StorageListResult
{
    [JsonPropertyName("items")]
    public StorageListEntry[] Items { get; set; } = Array.Empty<StorageListEntry>();
}

internal sealed class StorageErrorResponse
{
    [JsonPropertyName("error")]
    public string? Error { get; set; }
}

/// <summary>
/// Deriving from HttpRequestException means a catch for that type also sees API errors. The status
/// is kept in the base StatusCode property.
/// </summary>
public sealed class StorageApiException : HttpRequestException
{
    /// <summary>
    /// Holds the server's error field. It is null when the body had no such field or was not JSON.
    /// </summary>
    public string? ErrorCode { get; }

    public StorageApiException(HttpStatusCode statusCode, string? errorCode, string message)
        : base(message, null, statusCode)
    {
        ErrorCode = errorCode;
    }
}
