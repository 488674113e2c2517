using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace drarenix.Tools;

/// <summary>
/// Holds the per-install token that the API clients send as X-ACC-Install-Token. It uses the API
/// settings of <see cref="AppControlCenterService"/> (BaseUrl, ApiKey, AppId).
/// </summary>
public static class InstallTokenProvider
{
    private static readonly object _lock = new();
    private static Task? _pending;
    /// <summary>
    /// Set by Invalidate, so the next EnsureAsync asks the server instead of reloading the stale
    /// token from the store.
    /// </summary>
    private static bool _skipStore;

    /// <summary>Persists the token across restarts (host app sets a platform implementation).</summary>
    public static IInstallTokenStore? Store { get; set; }

    /// <summary>The token, or null until EnsureAsync has obtained one.</summary>
    public static string? Current { get; private set; }

    /// <summary>
    /// Loads the token from the store, else asks the server for one and saves it. Never throws;
    /// concurrent callers share one run, and it does nothing when unconfigured or already holding a
    /// token.
    /// </summary>
    public static Task EnsureAsync()
    {
        if (!string.IsNullOrEmpty(Current)
            || string.IsNullOrEmpty(AppControlCenterService.BaseUrl)
            || string.IsNullOrEmpty(AppControlCenterService.ApiKey))
            return Task.CompletedTask;

        lock (_lock)
        {
            if (_pending is null || _pending.IsCompleted)
                _pending = RunAsync();
            return _pending;
        }
    }

    /// <summary>Forgets the token, so the next EnsureAsync asks the server for a fresh one.</summary>
    public static void Invalidate()
    {
        lock (_lock)
        {
            Current = null;
            _skipStore = true;
        }
    }

    /// <summary>Back to the state of a fresh process.</summary>
    internal static void ResetForTests()
    {
        Current = null;
        Store = null;
        _skipStore = false;
        _pending = null;
    }

    private static async Task RunAsync()
    {
        try
        {
            var store = Store;
            if (store is not null && !_skipStore)
            {
                var stored = await store.LoadAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(stored))
                {
                    Current = stored;
                    return;
                }
            }

            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
            using var request = new HttpRequestMessage(HttpMethod.Post,
                AppControlCenterService.BaseUrl.TrimEnd('/') + "/wp-json/appcontrolcenter/v1/install-token");
            request.Headers.Add("X-ACC-Key", AppControlCenterService.ApiKey);
            request.Content = JsonContent.Create(new { app_id = AppControlCenterService.AppId });
            using var response = await http.SendAsync(request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var token = (await response.Content.ReadFromJsonAsync<InstallTokenResponse>().ConfigureAwait(false))?.InstallToken;
            if (string.IsNullOrEmpty(token))
                return;

            Current = token;
            _skipStore = false;
            if (store is not null)
                await store.SaveAsync(token).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Log($"[ACC] Install token could not be obtained: {ex.Message}", LogLevel.Normal);
        }
    }

    private sealed class InstallTokenResponse
    {
        [JsonPropertyName("install_token")]
        public string? InstallToken { get; set; }
    }
}
