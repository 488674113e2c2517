// Leaderboard endpoints of the API stand-in (wire names camelCase, as the leaderboard client
// writes and reads them): best score per player and score key, rankings, and player-name claims
// confirmed by a mailed code.
using System.Text.Json;

namespace ControlCenterStub;

public sealed partial class ControlCenter
{
    private static readonly TimeSpan NameCodeLifetime = TimeSpan.FromMinutes(15);
    private const int NameCodeTries = 5;

    private sealed record BestScore(string ScoreKey, string PlayerId, string DisplayName, long Score, DateTime At);
    private sealed record NameClaim(string PlayerId, string Email);
    private sealed class NameCode(string playerId, string email, string code)
    {
        public string PlayerId { get; } = playerId;
        public string Email { get; } = email;
        public string Code { get; } = code;
        public DateTime Expires { get; } = DateTime.UtcNow + NameCodeLifetime;
        public int Tries { get; set; }
    }

    private readonly Dictionary<(string, string), BestScore> _bestScores = [];
    private readonly Dictionary<string, NameClaim> _names = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<(string Kind, string Name), NameCode> _nameCodes = [];

    partial void MapLeaderboard(RouteGroupBuilder api)
    {
        api.MapPost("/scores/submit", (JsonElement body) =>
        {
            var (key, player, name) = (Str(body, "scoreKey"), Str(body, "playerId"), Str(body, "displayName"));
            var score = body.GetProperty("score").GetInt64();
            lock (_lock)
            {
                var best = _bestScores.TryGetValue((key, player), out var old) && old.Score >= score
                    ? old with { DisplayName = name }
                    : new BestScore(key, player, name, score, DateTime.UtcNow);
                _bestScores[(key, player)] = best;
                var rank = Ranking(key).FindIndex(b => b.PlayerId == player) + 1;
                return Results.Json(new { rank, bestScore = best.Score });
            }
        });

        api.MapGet("/scores/leaderboard", (string score_key, int? limit, string? player_id) =>
        {
            lock (_lock)
            {
                var entries = Ranking(score_key)
                    .Select((b, i) => new { rank = i + 1, playerId = b.PlayerId, displayName = b.DisplayName, score = b.Score })
                    .Where(e => string.IsNullOrEmpty(player_id) || e.playerId == player_id)
                    .Take(limit ?? 50);
                return Results.Json(new { scoreKey = score_key, entries });
            }
        });

        api.MapPost("/scores/player-name", (JsonElement body) =>
        {
            var (player, name, email) = (Str(body, "playerId"), Str(body, "displayName"), Str(body, "email"));
            lock (_lock)
            {
                if (_names.TryGetValue(name, out var claim) && claim.PlayerId != player)
                    return NameReply(409, "name_taken", "This name belongs to another player.");
                if (email.Length == 0)
                    return Error(400, "email_required");
                _nameCodes[("claim", name)] = new NameCode(player, email, SendCode(email, $"Confirm the player name {name}"));
                return NameReply(200, "verification_sent", "A code was mailed to confirm the name.");
            }
        });

        api.MapPost("/scores/player-name/verify-email", (JsonElement body) => ConfirmName("claim", body, (player, name, code) =>
        {
            if (_names.TryGetValue(name, out var claim) && claim.PlayerId != player)
                return NameReply(409, "name_taken", "This name belongs to another player.");
            _names[name] = new NameClaim(player, code.Email);
            return NameReply(200, "claimed", "The name is yours.");
        }));

        api.MapPost("/scores/player-name/request-delete", (JsonElement body) =>
        {
            var (player, name) = (Str(body, "playerId"), Str(body, "displayName"));
            lock (_lock)
            {
                if (!_names.TryGetValue(name, out var claim))
                    return NameReply(404, "not_found", "No player holds this name.");
                if (claim.PlayerId != player)
                    return NameReply(409, "not_owner", "This name belongs to another player.");
                _nameCodes[("delete", name)] = new NameCode(player, claim.Email, SendCode(claim.Email, $"Confirm freeing the player name {name}"));
                return NameReply(200, "verification_sent", "A code was mailed to confirm the deletion.");
            }
        });

        api.MapPost("/scores/player-name/verify-delete", (JsonElement body) => ConfirmName("delete", body, (player, name, _) =>
        {
            if (!_names.TryGetValue(name, out var claim) || claim.PlayerId != player)
                return NameReply(404, "not_found", "No such name of this player.");
            _names.Remove(name);
            return NameReply(200, "deleted", "The name is free again.");
        }));
    }

    /// <summary>Checks a mailed name code (unknown 404, expired 410, too many tries 429, wrong 401), then applies it.</summary>
    private IResult ConfirmName(string kind, JsonElement body, Func<string, string, NameCode, IResult> apply)
    {
        var (player, name, code) = (Str(body, "playerId"), Str(body, "displayName"), Str(body, "code"));
        lock (_lock)
        {
            if (!_nameCodes.TryGetValue((kind, name), out var pending) || pending.PlayerId != player)
                return NameReply(404, "not_found", "No confirmation is pending for this name.");
            if (DateTime.UtcNow > pending.Expires)
                return NameReply(410, "code_expired", "The code has expired; ask for a new one.");
            if (pending.Tries >= NameCodeTries)
                return NameReply(429, "too_many_attempts", "Too many wrong codes; ask for a new one.");
            if (pending.Code != code)
            {
                pending.Tries++;
                return NameReply(401, "invalid_code", "The code is wrong.");
            }
            _nameCodes.Remove((kind, name));
            return apply(player, name, pending);
        }
    }

    private List<BestScore> Ranking(string scoreKey) =>
        [.. _bestScores.Values.Where(b => b.ScoreKey == scoreKey).OrderByDescending(b => b.Score).ThenBy(b => b.At)];

    private static IResult NameReply(int status, string code, string message) =>
        Results.Json(new { status = code, message }, statusCode: status);
}
