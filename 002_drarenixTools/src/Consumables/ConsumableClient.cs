/*
 * Calls a remote consumables API over HTTP to read per-type balances, spend units and recover
 * accounts by email. Each public method builds a POST through CreateRequest, attaches a JSON body
 * from JsonContent and hands it to SendRequestAsync. SendRequestAsync either deserializes the
 * reply into the matching result class or throws a ConsumableApiException that BuildError builds
 * from the error body. The API key goes on every request, and the install token is read again for
 * each request, so a token set later is picked up by the next call.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace drarenix.Tools.Consumables;

public sealed class ConsumableClient
{
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;
    private readonly string _apiKey;
    private readonly JsonSerializerOptions _jsonOptions;

    public ConsumableClient(string baseUrl, string apiKey)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
            throw new ArgumentException("Base URL cannot be empty.", nameof(baseUrl));

        // Trailing slashes are trimmed because CreateRequest appends paths that start with '/'; a
        // base ending in '/' would otherwise produce a double slash.
        _baseUrl = baseUrl.TrimEnd('/');
        // Only null is rejected; an empty key is accepted and sent as it is.
        _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
        // Each client owns its own HttpClient with a 20-second timeout; a request that runs longer
        // fails with an exception from SendAsync, not with a ConsumableApiException.
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        _jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
    }

    public async Task<ConsumableBalanceResult> GetBalanceAsync(string accountKey)
    {
        using var request = CreateRequest(HttpMethod.Post, "/consumables/paddle/balance");
        // The snake_case names are written by hand in the anonymous object because JsonContent
        // serializes with default options, which keep member names exactly as declared.
        request.Content = JsonContent(new { account_key = accountKey });
        return await SendRequestAsync<ConsumableBalanceResult>(request);
    }

    public async Task<ConsumableSpendResult> SpendAsync(string accountKey, string typeKey, int amount, string idempotencyKey, string reason = "")
    {
        using var request = CreateRequest(HttpMethod.Post, "/consumables/paddle/spend");
        // Nothing is validated here: amount, keys and reason go to the server unchanged, and
        // reason is sent even when left at its empty default.
        request.Content = JsonContent(new
        {
            account_key = accountKey,
            type_key = typeKey,
            amount,
            idempotency_key = idempotencyKey,
            reason
        });
        return await SendRequestAsync<ConsumableSpendResult>(request);
    }

    public async Task RequestRecoveryAsync(string email)
    {
        using var request = CreateRequest(HttpMethod.Post, "/consumables/paddle/recover/request");
        request.Content = JsonContent(new { email });
        // The reply is parsed only to confirm it is JSON and is then discarded; an empty body
        // yields a default JsonElement without error.
        await SendRequestAsync<JsonElement>(request);
    }

    public async Task<RecoveredConsumableAccount[]> ConfirmRecoveryAsync(string email, string code)
    {
        using var request = CreateRequest(HttpMethod.Post, "/consumables/paddle/recover/confirm");
        request.Content = JsonContent(new { email, code });
        var result = await SendRequestAsync<ConsumableRecoveryConfirmResult>(request);
        // An empty body makes SendRequestAsync return null, and a missing or null accounts field
        // leaves Accounts null; both become an empty array, so callers never receive null.
        return result?.Accounts ?? Array.Empty<RecoveredConsumableAccount>();
    }

    private static StringContent JsonContent(object payload) =>
        new(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

    private HttpRequestMessage CreateRequest(HttpMethod method, string endpoint)
    {
        var request = new HttpRequestMessage(method, _baseUrl + "/wp-json/appcontrolcenter/v1" + endpoint);
        request.Headers.Add("X-ACC-Key", _apiKey);
        // The header is skipped while the token is null or empty.
        if (!string.IsNullOrEmpty(InstallTokenProvider.Current))
            request.Headers.Add("X-ACC-Install-Token", InstallTokenProvider.Current);
        request.Headers.Add("User-Agent", "ConsumableClient/1.0");
        return request;
    }

    private async Task<T?> SendRequestAsync<T>(HttpRequestMessage request)
    {
        using var response = await _httpClient.SendAsync(request);
        // The body is read before the status check so that BuildError can parse error replies.
        var responseContent = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
            throw BuildError(response.StatusCode, responseContent);

        // An empty success body yields default(T): null for the result classes and an undefined
        // JsonElement for the struct.
        if (string.IsNullOrEmpty(responseContent))
            return default;

        try
        {
            return JsonSerializer.Deserialize<T>(responseContent, _jsonOptions);
        }
        catch (JsonException ex)
        {
            // A malformed success body is reported as a plain HttpRequestException with no status
            // code, unlike server errors.
            throw new HttpRequestException("Failed to parse API response.", ex);
        }
    }

    private ConsumableApiException BuildError(HttpStatusCode statusCode, string content)
    {
        try
        {
            // Example: status 409 with body {"error":"x","balance":3} gives ErrorCode "x", Balance
            // 3 and the message "API Error 409: x". A JSON null parses to null and falls back to
            // the raw content in the message. A body that is not JSON, including an empty one,
            // throws JsonException and is handled below.
            var errorResponse = JsonSerializer.Deserialize<ConsumableErrorResponse>(content, _jsonOptions);
            return new ConsumableApiException(
                statusCode,
                errorResponse?.Error,
                errorResponse?.Balance,
                $"API Error {(int)statusCode}: {errorResponse?.Error ?? content}");
        }
        catch (JsonException)
        {
            return new ConsumableApiException(statusCode, null, null, $"API Error {(int)statusCode}: {content}");
        }
    }
}

public sealed class ConsumableBalanceEntry
{
    [JsonPropertyName("type_key")]
    public string TypeKey { get; set; } = "";

    [JsonPropertyName("display_name")]
    public string DisplayName { get; set; } = "";

    [JsonPropertyName("unit_label")]
    public string UnitLabel { get; set; } = "";

    [JsonPropertyName("balance")]
    public int Balance { get; set; }
}

public sealed class ConsumableBalanceResult
{
    [JsonPropertyName("app_id")]
    public int AppId { get; set; }

    [JsonPropertyName("balances")]
    public ConsumableBalanceEntry[] Balances { get; set; } = Array.Empty<ConsumableBalanceEntry>();
}

public sealed class ConsumableSpendResult
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("balance")]
    public int Balance { get; set; }
}

public sealed class RecoveredConsumableAccount
{
    [JsonPropertyName("app_name")]
    public string AppName { get; set; } = "";

    [JsonPropertyName("account_key")]
    public string AccountKey { get; set; } = "";

    [JsonPropertyName("balances")]
    public ConsumableBalanceEntry[] Balances { get; set; } = Array.Empty<ConsumableBalanceEntry>();
}

internal sealed class ConsumableRecoveryConfirmResult
{
    [JsonPropertyName("accounts")]
    public RecoveredConsumableAccount[] Accounts { get; set; } = Array.Empty<RecoveredConsumableAccount>();
}

internal sealed class ConsumableErrorResponse
{
    [JsonPropertyName("error")]
    public string? Error { get; set; }

    /// <summary>
    /// Nullable, so a balance missing from an error body stays null instead of becoming 0.
    /// </summary>
    [JsonPropertyName("balance")]
    public int? Balance { get; set; }
}

/// <summary>
/// Passes the status code to its HttpRequestException base, so code that catches
/// HttpRequestException also catches these errors, with StatusCode set.
/// </summary>
public sealed class ConsumableApiException : HttpRequestException
{
    public string? ErrorCode { get; }
    public int? Balance { get; }

    public ConsumableApiException(HttpStatusCode statusCode, string? errorCode, int? balance, string message)
        : base(message, null, statusCode)
    {
        ErrorCode = errorCode;
        Balance = balance;
    }
}
