using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace drarenix.Tools.Licensing;

/// <summary>
/// Local snapshot of a licence on this device. The key and device id are fixed at creation; the
/// status fields are overwritten after each validation.
/// </summary>
public sealed class LicenseState
{
    public required string LicenseKey { get; init; }
    public required string DeviceId { get; init; }
    public string LicenseType { get; set; } = "one_time";
    public DateTime? ExpiresAtUtc { get; set; }
    public int SlotsTotal { get; set; }
    public int SlotsUsed { get; set; }
    public string Status { get; set; } = "";
    public string[] AddonIds { get; set; } = Array.Empty<string>();
    public DateTime LastValidatedUtc { get; set; }
}

public sealed class LicenseClient
{
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;
    private readonly string _apiKey;
    private readonly JsonSerializerOptions _jsonOptions;

    public LicenseClient(string baseUrl, string apiKey)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            throw new ArgumentException("Base URL cannot be empty.", nameof(baseUrl));
        }

        _baseUrl = baseUrl.TrimEnd('/');
        _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
        
        // Each instance owns its HttpClient, with a 20 second timeout per request.
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(20)
        };
        
        // Case-insensitive matching lets responses bind even when field casing differs from the
        // JsonPropertyName values.
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
    }

    public async Task<LicenseStatusResult> ActivateAsync(string licenseKey, string deviceId, string deviceName)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/activate");
        request.Content = JsonContent(new
        {
            license_key = licenseKey,
            device_id = deviceId,
            device_name = deviceName
        });

        return await SendRequestAsync<LicenseStatusResult>(request);
    }

    public async Task<LicenseStatusResult> ValidateAsync(string licenseKey, string deviceId)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/validate");
        request.Content = JsonContent(new
        {
            license_key = licenseKey,
            device_id = deviceId
        });

        return await SendRequestAsync<LicenseStatusResult>(request);
    }

    public async Task<DeactivateResult> DeactivateAsync(string licenseKey, string deviceId)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/deactivate");
        request.Content = JsonContent(new
        {
            license_key = licenseKey,
            device_id = deviceId
        });

        return await SendRequestAsync<DeactivateResult>(request);
    }

    internal async Task<ClaimFromStoreResult> ClaimFromStoreAsync(string email)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/claim-from-store");
        request.Content = JsonContent(new { email });

        return await SendRequestAsync<ClaimFromStoreResult>(request);
    }

    internal async Task ConfirmClaimFromStoreAsync(string email, string code)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/claim-from-store/verify");
        request.Content = JsonContent(new { email, code });

        await SendRequestAsync<JsonElement>(request);
    }

    internal async Task<GeneratedLicenseKeyResult> GeneratePortableKeyAsync(
        string managerLicenseKey,
        string pairedDeviceId,
        string deviceName,
        int appId)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/generate-key");
        // The manager key is sent under several field names, and "portable" under two, so the
        // request carries each name the endpoint might read.
        request.Content = JsonContent(new
        {
            app_id = appId,
            license_key = managerLicenseKey,
            managing_license_key = managerLicenseKey,
            manager_license_key = managerLicenseKey,
            current_license_key = managerLicenseKey,
            device_id = pairedDeviceId,
            device_name = deviceName,
            license_type = "portable",
            type = "portable"
        });

        return await SendRequestAsync<GeneratedLicenseKeyResult>(request);
    }

    internal async Task RevokeIssuedKeyAsync(string managerLicenseKey, string licenseKey, int appId)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/revoke-key");
        // The target key is likewise sent under two names, next to the manager key under three.
        request.Content = JsonContent(new
        {
            app_id = appId,
            license_key = managerLicenseKey,
            managing_license_key = managerLicenseKey,
            manager_license_key = managerLicenseKey,
            target_license_key = licenseKey,
            issued_license_key = licenseKey
        });

        await SendRequestAsync<JsonElement>(request);
    }

    internal async Task SelfRevokeAsync(string licenseKey, string deviceId, int appId)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/self-revoke");
        request.Content = JsonContent(new
        {
            app_id = appId,
            license_key = licenseKey,
            current_license_key = licenseKey,
            device_id = deviceId
        });

        await SendRequestAsync<JsonElement>(request);
    }

    public async Task RequestRecoveryAsync(string email)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/recover/request");
        request.Content = JsonContent(new { email });

        await SendRequestAsync<JsonElement>(request);
    }

    public async Task<RecoveredLicense[]> ConfirmRecoveryAsync(string email, string code)
    {
        using var request = CreateRequest(HttpMethod.Post, "/licenses/paddle/recover/confirm");
        request.Content = JsonContent(new { email, code });
        var result = await SendRequestAsync<RecoveryConfirmResult>(request);
        // A null result from an empty body becomes an empty array, so callers never receive null.
        return result?.Licenses ?? Array.Empty<RecoveredLicense>();
    }

    private static StringContent JsonContent(object payload) =>
        new (JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

    private HttpRequestMessage CreateRequest(HttpMethod method, string endpoint)
    {
        // All endpoints share this route prefix; the endpoint argument must start with "/".
        var request = new HttpRequestMessage(method, $"{_baseUrl}/wp-json/appcontrolcenter/v1{endpoint}");
        request.Headers.Add("X-ACC-Key", _apiKey);
        // The install token is added only once InstallTokenProvider has one. Requests made before
        // EnsureAsync go without it.
        if (!string.IsNullOrEmpty(InstallTokenProvider.Current))
        {
            request.Headers.Add("X-ACC-Install-Token", InstallTokenProvider.Current);
        }
        request.Headers.Add("User-Agent", "LicenseClient/1.0");
        return request;
    }

    /// <summary>
    /// Non-success statuses throw LicenseApiException. An empty success body returns default, which
    /// is null for classes, so callers must handle null even for non-nullable T.
    /// </summary>
    private async Task<T?> SendRequestAsync<T>(HttpRequestMessage request)
    {
        using var response = await _httpClient.SendAsync(request);
        string content = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            throw BuildError(response.StatusCode, content);
        }

        if (string.IsNullOrEmpty(content))
        {
            return default;
        }

        try
        {
            return JsonSerializer.Deserialize<T>(content, _jsonOptions);
        }
        catch (JsonException ex)
        {
            // Malformed success bodies surface as HttpRequestException, not JsonException.
            throw new HttpRequestException("Failed to parse API response.", ex);
        }
    }

    /// <summary>
    /// The message always starts "API Error NNN:", for example "API Error 401: invalid_key". The
    /// server's error code is used when the body parses, otherwise the raw body text.
    /// </summary>
    private LicenseApiException BuildError(System.Net.HttpStatusCode statusCode, string content)
    {
        try
        {
            var error = JsonSerializer.Deserialize<ErrorResponse>(content, _jsonOptions);
            // If the body parses but has no error field, the raw content is used in the message
            // and the error code is null.
            return new LicenseApiException(statusCode, error?.Error, $"API Error {(int)statusCode}: {error?.Error ?? content}");
        }
        catch (JsonException)
        {
            return new LicenseApiException(statusCode, null, $"API Error {(int)statusCode}: {content}");
        }
    }
}

public sealed class LicenseStatusResult
{
    [JsonPropertyName("valid")]
    public bool Valid { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// Defaults to "one_time" when the response omits the field.
    /// </summary>
    [JsonPropertyName("license_type")]
    public string LicenseType { get; set; } = "one_time";

    [JsonPropertyName("expires_at")]
    public DateTime? ExpiresAt { get; set; }

    [JsonPropertyName("total_slots")]
    public int TotalSlots { get; set; }

    [JsonPropertyName("used_slots")]
    public int UsedSlots { get; set; }

    [JsonPropertyName("app_id")]
    public int AppId { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; } = "";

    [JsonPropertyName("addon_ids")]
    public string[] AddonIds { get; set; } = Array.Empty<string>();
}

public sealed class DeactivateResult
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("total_slots")]
    public int TotalSlots { get; set; }

    [JsonPropertyName("used_slots")]
    public int UsedSlots { get; set; }
}

public sealed class RecoveredLicense
{
    [JsonPropertyName("license_key")]
    public string LicenseKey { get; set; } = "";

    [JsonPropertyName("app_name")]
    public string AppName { get; set; } = "";

    [JsonPropertyName("license_type")]
    public string LicenseType { get; set; } = "one_time";

    [JsonPropertyName("expires_at")]
    public DateTime? ExpiresAt { get; set; }
}

internal sealed class RecoveryConfirmResult
{
    [JsonPropertyName("licenses")]
    public RecoveredLicense[] Licenses { get; set; } = Array.Empty<RecoveredLicense>();
}

internal sealed class GeneratedLicenseKeyResult
{
    /// <summary>
    /// The server's reply may carry the issued key in either field; callers must check both.
    /// </summary>
    [JsonPropertyName("license_key")]
    public string LicenseKey { get; set; } = "";

    [JsonPropertyName("key")]
    public string Key { get; set; } = "";
}

internal sealed class ClaimFromStoreResult
{
    [JsonPropertyName("license_key")]
    public string LicenseKey { get; set; } = "";

    [JsonPropertyName("license_type")]
    public string LicenseType { get; set; } = "one_time";

    [JsonPropertyName("total_slots")]
    public int TotalSlots { get; set; }

    [JsonPropertyName("email_verification_required")]
    public bool EmailVerificationRequired { get; set; }
}
