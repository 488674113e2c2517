/*
 * Wraps a leaderboard REST API that submits scores, reads rankings, and lets a player name be
 * claimed, verified by code and deleted through a request-then-verify pair. Every call builds its
 * request with CreateRequest, which adds the base URL, the fixed API prefix and the key and
 * install-token headers. Score and leaderboard calls go through SendRequestAsync, which throws on
 * any non-success status. The player-name calls send directly and return the parsed body for their
 * own set of refusal statuses, throwing only for the rest. Thrown errors carry the status code and
 * the message ReadError extracts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace drarenix.Tools;

public sealed class LeaderboardClient
{
  /// <summary>
  /// Created once in the constructor and reused for every request of this instance.
  /// </summary>
  private readonly HttpClient _httpClient;
  private readonly string _baseUrl;
  private readonly string _apiKey;
  private readonly string _userAgent;
  /// <summary>
  /// Used only to read responses, matching camelCase JSON case-insensitively; request bodies go
  /// through JsonContent.Create with its own defaults.
  /// </summary>
  private readonly JsonSerializerOptions _jsonOptions;

  public LeaderboardClient(string baseUrl, string apiKey, string userAgent = "LeaderboardClient/1.0")
  {
    if (string.IsNullOrWhiteSpace(baseUrl))
      throw new ArgumentException("Base URL cannot be empty.", nameof(baseUrl));

    _baseUrl = baseUrl.TrimEnd('/');
    // An empty key is accepted; only null is refused.
    _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
    // A blank user agent falls back to the default, so the User-Agent header always has a value.
    _userAgent = string.IsNullOrWhiteSpace(userAgent) ? "LeaderboardClient/1.0" : userAgent;

    _httpClient = new HttpClient();

    _jsonOptions = new JsonSerializerOptions
    {
      PropertyNameCaseInsensitive = true,
      PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
  }

  public async Task<ScoreSubmissionResult> SubmitScoreAsync(
    string scoreKey,
    string playerId,
    string displayName,
    long score,
    IReadOnlyDictionary<string, object>? dimensions = null,
    IReadOnlyDictionary<string, object>? payload = null)
  {
    if (string.IsNullOrWhiteSpace(scoreKey))
      throw new ArgumentException("Score key cannot be empty.", nameof(scoreKey));
    if (string.IsNullOrWhiteSpace(playerId))
      throw new ArgumentException("Player ID cannot be empty.", nameof(playerId));
    if (string.IsNullOrWhiteSpace(displayName))
      throw new ArgumentException("Display name cannot be empty.", nameof(displayName));

    // The anonymous object's property names become the JSON field names; dimensions and payload
    // are passed as given.
    using var request = CreateRequest(HttpMethod.Post, "/scores/submit");
    request.Content = JsonContent.Create(
      new { scoreKey, playerId, displayName, score, dimensions, payload }
    );
    return await SendRequestAsync<ScoreSubmissionResult>(request);
  }

  public async Task<PlayerNameClaimResult?> ClaimPlayerNameAsync(
    string playerId,
    string displayName,
    string email = "")
  {
    if (string.IsNullOrWhiteSpace(playerId))
      throw new ArgumentException("Player ID cannot be empty.", nameof(playerId));
    if (string.IsNullOrWhiteSpace(displayName))
      throw new ArgumentException("Display name cannot be empty.", nameof(displayName));

    using var request = CreateRequest(HttpMethod.Post, "/scores/player-name");
    request.Content = JsonContent.Create(new { playerId, displayName, email });

    // Sent directly rather than through SendRequestAsync, so a Conflict reply can be returned
    // instead of thrown.
    using var response = await _httpClient.SendAsync(request);
    var content = await response.Content.ReadAsStringAsync();

    // A Conflict body is read like a success, so callers must check Status; an empty body gives
    // null.
    if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Conflict)
    {
      return string.IsNullOrWhiteSpace(content)
        ? null
        : JsonSerializer.Deserialize<PlayerNameClaimResult>(content, _jsonOptions);
    }

    throw new HttpRequestException($"API Error {(int)response.StatusCode}: {ReadError(content)}");
  }

  public async Task<PlayerNameClaimResult?> VerifyPlayerNameEmailAsync(
    string playerId,
    string displayName,
    string code)
  {
    if (string.IsNullOrWhiteSpace(playerId))
      throw new ArgumentException("Player ID cannot be empty.", nameof(playerId));
    if (string.IsNullOrWhiteSpace(displayName))
      throw new ArgumentException("Display name cannot be empty.", nameof(displayName));
    if (string.IsNullOrWhiteSpace(code))
      throw new ArgumentException("Verification code cannot be empty.", nameof(code));

    using var request = CreateRequest(HttpMethod.Post, "/scores/player-name/verify-email");
    request.Content = JsonContent.Create(new { playerId, displayName, code });

    using var response = await _httpClient.SendAsync(request);
    var content = await response.Content.ReadAsStringAsync();

    // Unauthorized, Gone and TooManyRequests come back as results; every other failure status
    // throws.
    if (response.IsSuccessStatusCode
      || response.StatusCode == HttpStatusCode.Unauthorized
      || response.StatusCode == HttpStatusCode.Gone
      || response.StatusCode == HttpStatusCode.TooManyRequests)
    {
      return string.IsNullOrWhiteSpace(content)
        ? null
        : JsonSerializer.Deserialize<PlayerNameClaimResult>(content, _jsonOptions);
    }

    throw new HttpRequestException($"API Error {(int)response.StatusCode}: {ReadError(content)}");
  }

  public async Task<PlayerNameClaimResult?> RequestDeletePlayerNameAsync(
    string playerId,
    string displayName)
  {
    if (string.IsNullOrWhiteSpace(playerId))
      throw new ArgumentException("Player ID cannot be empty.", nameof(playerId));
    if (string.IsNullOrWhiteSpace(displayName))
      throw new ArgumentException("Display name cannot be empty.", nameof(displayName));

    using var request = CreateRequest(HttpMethod.Post, "/scores/player-name/request-delete");
    request.Content = JsonContent.Create(new { playerId, displayName });

    using var response = await _httpClient.SendAsync(request);
    var content = await response.Content.ReadAsStringAsync();

    // Conflict and NotFound come back as results; other failures throw.
    if (response.IsSuccessStatusCode
      || response.StatusCode == HttpStatusCode.Conflict
      || response.StatusCode == HttpStatusCode.NotFound)
    {
      return string.IsNullOrWhiteSpace(content)
        ? null
        : JsonSerializer.Deserialize<PlayerNameClaimResult>(content, _jsonOptions);
    }

    throw new HttpRequestException($"API Error {(int)response.StatusCode}: {ReadError(content)}");
  }

  public async Task<PlayerNameClaimResult?> VerifyDeletePlayerNameAsync(
    string playerId,
    string displayName,
    string code)
  {
    if (string.IsNullOrWhiteSpace(playerId))
      throw new ArgumentException("Player ID cannot be empty.", nameof(playerId));
    if (string.IsNullOrWhiteSpace(displayName))
      throw new ArgumentException("Display name cannot be empty.", nameof(displayName));
    if (string.IsNullOrWhiteSpace(code))
      throw new ArgumentException("Verification code cannot be empty.", nameof(code));

    using var request = CreateRequest(HttpMethod.Post, "/scores/player-name/verify-delete");
    request.Content = JsonContent.Create(new { playerId, displayName, code });

    using var response = await _httpClient.SendAsync(request);
    var content = await response.Content.ReadAsStringAsync();

    // Besides success, five refusal statuses are returned as results here; only the rest throw.
    if (response.IsSuccessStatusCode
      || response.StatusCode == HttpStatusCode.Unauthorized
      || response.StatusCode == HttpStatusCode.NotFound
      || response.StatusCode == HttpStatusCode.Conflict
      || response.StatusCode == HttpStatusCode.Gone
      || response.StatusCode == HttpStatusCode.TooManyRequests)
    {
      return string.IsNullOrWhiteSpace(content)
        ? null
        : JsonSerializer.Deserialize<PlayerNameClaimResult>(content, _jsonOptions);
    }

    throw new HttpRequestException($"API Error {(int)response.StatusCode}: {ReadError(content)}");
  }

  public async Task<ScoreLeaderboardResponse> GetLeaderboardAsync(
    string scoreKey,
    int limit = 50,
    string? playerId = null)
  {
    if (string.IsNullOrWhiteSpace(scoreKey))
      throw new ArgumentException("Score key cannot be empty.", nameof(scoreKey));
    // 0 becomes 1, 1000 becomes 250, and 50 stays 50.
    limit = Math.Clamp(limit, 1, 250);
    // Escaping keeps user values from breaking the query: the key "a b&c" is sent as "a%20b%26c".
    var endpoint = "/scores/leaderboard?score_key=" + Uri.EscapeDataString(scoreKey) + "&limit=" + limit;
    // Added only for a non-blank playerId; otherwise the query holds just score_key and limit.
    if (!string.IsNullOrWhiteSpace(playerId))
      endpoint += "&player_id=" + Uri.EscapeDataString(playerId);

    using var request = CreateRequest(HttpMethod.Get, endpoint);
    return await SendRequestAsync<ScoreLeaderboardResponse>(request);
  }

  private HttpRequestMessage CreateRequest(HttpMethod method, string endpoint)
  {
    var request = new HttpRequestMessage(method, _baseUrl + "/wp-json/appcontrolcenter/v1" + endpoint);

    request.Headers.Add("X-ACC-Key", _apiKey);
    // Read on every request, so a token set later applies to later calls; a null or empty token
    // omits the header.
    if (!string.IsNullOrEmpty(InstallTokenProvider.Current))
      request.Headers.Add("X-ACC-Install-Token", InstallTokenProvider.Current);
    request.Headers.Add("User-Agent", _userAgent);

    return request;
  }

  private async Task<T> SendRequestAsync<T>(HttpRequestMessage request)
  {
    // The caller owns and disposes the request; only the response is disposed here.
    using var response = await _httpClient.SendAsync(request);
    var content = await response.Content.ReadAsStringAsync();

    // A 500 reply with the plain body "down" fails JSON parsing in ReadError and throws "API Error
    // 500: down".
    if (!response.IsSuccessStatusCode)
      throw new HttpRequestException($"API Error {(int)response.StatusCode}: {ReadError(content)}");

    // An empty body returns default, which is null for the class result types, even though T is
    // not marked nullable.
    return !string.IsNullOrWhiteSpace(content)
      ? JsonSerializer.Deserialize<T>(content, _jsonOptions)!
      : default!;
  }

  /// <summary>
  /// An empty body gives a fixed text, JSON with a non-blank Error gives that text, and anything
  /// else, including invalid JSON, gives the raw body.
  /// </summary>
  private static string ReadError(string content)
  {
    if (string.IsNullOrWhiteSpace(content))
      return "Empty response from server.";

    try
    {
      // Uses the default serializer options, not _jsonOptions, so property matching here is
      // case-sensitive.
      var err = JsonSerializer.Deserialize<ErrorResponse>(content);
      return string.IsNullOrWhiteSpace(err?.Error) ? content : err.Error!;
    }
    catch (JsonException)
    {
      return content;
    }
  }
}

/// <summary>
/// Reply to a score submission: the player's rank and best score under that score key.
/// </summary>
public sealed class ScoreSubmissionResult
{
  public int Rank { get; set; }
  public long BestScore { get; set; }
}

/// <summary>
/// One score key's ranking, best first.
/// </summary>
public sealed class ScoreLeaderboardResponse
{
  /// <summary>
  /// The defaults keep ScoreKey and Entries non-null when the reply omits them.
  /// </summary>
  public string ScoreKey { get; set; } = "";
  public LeaderboardEntry[] Entries { get; set; } = Array.Empty<LeaderboardEntry>();
}

/// <summary>
/// One ranked row; the case-insensitive camelCase options map the JSON fields onto these
/// properties.
/// </summary>
public sealed class LeaderboardEntry
{
  public int Rank { get; set; }
  public string PlayerId { get; set; } = "";
  public string DisplayName { get; set; } = "";
  public long Score { get; set; }
}

/// <summary>
/// Reply to the player-name calls; Status tells the outcome, also for the refusals that the client
/// returns instead of throwing.
/// </summary>
public sealed class PlayerNameClaimResult
{
  /// <summary>
  /// Defaults to empty, so a reply without a status reads as "" rather than null.
  /// </summary>
  public string Status { get; set; } = "";
  public string Message { get; set; } = "";
}
