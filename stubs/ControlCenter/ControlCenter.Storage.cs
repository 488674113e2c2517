// Stand-in for the API's encrypted storage: owners registered with a KDF salt, iteration count
// and auth key, login codes mailed to the owner id, expiring sessions, and versioned items. It
// only ever receives the auth key and ciphertext.
using System.Text.Json;

namespace ControlCenterStub;

public sealed partial class ControlCenter
{
    private static readonly TimeSpan StorageSessionLifetime = TimeSpan.FromHours(1);

    private sealed class StorageOwner(string salt, int iterations, string authKey)
    {
        public string Salt { get; } = salt;
        public int Iterations { get; } = iterations;
        public string AuthKey { get; } = authKey;
        public string? PendingCode { get; set; }
        public Dictionary<string, StorageItem> Items { get; } = [];
    }

    private sealed record StorageItem(byte[] Ciphertext, string ContentType, int Version, DateTime UpdatedAt);

    private sealed class StorageSession(string ownerId, DateTime expiresAt)
    {
        public string OwnerId { get; } = ownerId;
        public DateTime ExpiresAt { get; set; } = expiresAt;
    }

    private readonly Dictionary<string, StorageOwner> _storageOwners = [];
    private readonly Dictionary<string, StorageSession> _storageSessions = [];

    /// <summary>Makes every session of <paramref name="ownerId"/> expired, as if its lifetime had passed.</summary>
    public void ExpireStorageSessions(string ownerId)
    {
        lock (_lock)
            foreach (var session in _storageSessions.Values.Where(s => s.OwnerId == ownerId))
                session.ExpiresAt = DateTime.UtcNow.AddSeconds(-1);
    }

    /// <summary>The item bodies held for <paramref name="ownerId"/>, exactly as uploaded.</summary>
    public IReadOnlyList<byte[]> StoredCiphertexts(string ownerId)
    {
        lock (_lock)
            return _storageOwners.TryGetValue(ownerId, out var owner) ? [.. owner.Items.Values.Select(i => i.Ciphertext)] : [];
    }

    partial void MapStorage(RouteGroupBuilder api)
    {
        api.MapPost("/storage/register", (JsonElement body) =>
        {
            var ownerId = Str(body, "owner_id");
            var salt = Str(body, "kdf_salt");
            var authKey = Str(body, "auth_key");
            var iterations = body.TryGetProperty("kdf_iterations", out var it) && it.TryGetInt32(out var n) ? n : 0;
            if (ownerId.Length == 0 || salt.Length == 0 || authKey.Length == 0 || iterations <= 0)
                return Error(400, "invalid_request");
            lock (_lock)
            {
                if (_storageOwners.ContainsKey(ownerId)) return Error(409, "owner_exists");
                _storageOwners[ownerId] = new StorageOwner(salt, iterations, authKey);
            }
            return Results.Json(new { success = true });
        });

        api.MapPost("/storage/salt", (JsonElement body) =>
        {
            lock (_lock)
                return _storageOwners.TryGetValue(Str(body, "owner_id"), out var owner)
                    ? Results.Json(new { kdf_salt = owner.Salt, kdf_iterations = owner.Iterations })
                    : Error(404, "owner_not_found");
        });

        api.MapPost("/storage/login", (HttpContext context, JsonElement body) =>
        {
            var ownerId = Str(body, "owner_id");
            var bearer = Bearer(context);
            lock (_lock)
            {
                if (!_storageOwners.TryGetValue(ownerId, out var owner) || owner.AuthKey != Str(body, "auth_key"))
                    return Error(401, "invalid_credentials");
                // A session this owner already holds, even an expired one, is renewed without a new mail.
                if (bearer != null && _storageSessions.TryGetValue(bearer, out var old) && old.OwnerId == ownerId)
                {
                    _storageSessions.Remove(bearer);
                    return NewStorageSession(ownerId);
                }
            }
            MailStorageCode(ownerId);
            return Error(403, "verification_required");
        });

        api.MapPost("/storage/verify-email", (JsonElement body) =>
        {
            var ownerId = Str(body, "owner_id");
            var code = Str(body, "code");
            lock (_lock)
            {
                if (!_storageOwners.TryGetValue(ownerId, out var owner) || owner.PendingCode == null || code != owner.PendingCode)
                    return Error(400, "invalid_code");
                owner.PendingCode = null;
                return NewStorageSession(ownerId);
            }
        });

        api.MapPost("/storage/resend-verification", (JsonElement body) =>
        {
            var ownerId = Str(body, "owner_id");
            lock (_lock)
                if (!_storageOwners.TryGetValue(ownerId, out var owner) || owner.AuthKey != Str(body, "auth_key"))
                    return Error(401, "invalid_credentials");
            MailStorageCode(ownerId);
            return Results.Json(new { success = true });
        });

        api.MapPut("/storage/items/{dataKey}", (HttpContext context, string dataKey, JsonElement body) =>
        {
            dataKey = Uri.UnescapeDataString(dataKey);
            lock (_lock)
            {
                if (SessionOwner(context) is not { } owner) return Error(401, "invalid_session");
                byte[] ciphertext;
                try { ciphertext = Convert.FromBase64String(Str(body, "ciphertext")); }
                catch (FormatException) { return Error(400, "invalid_ciphertext"); }
                var version = owner.Items.TryGetValue(dataKey, out var old) ? old.Version + 1 : 1;
                owner.Items[dataKey] = new StorageItem(ciphertext, Str(body, "content_type"), version, DateTime.UtcNow);
                return Results.Json(new { data_key = dataKey, version });
            }
        });

        api.MapGet("/storage/items/{dataKey}", (HttpContext context, string dataKey) =>
        {
            dataKey = Uri.UnescapeDataString(dataKey);
            lock (_lock)
            {
                if (SessionOwner(context) is not { } owner) return Error(401, "invalid_session");
                return owner.Items.TryGetValue(dataKey, out var item)
                    ? Results.Json(new { ciphertext = Convert.ToBase64String(item.Ciphertext), content_type = item.ContentType, version = item.Version })
                    : Error(404, "item_not_found");
            }
        });

        api.MapDelete("/storage/items/{dataKey}", (HttpContext context, string dataKey) =>
        {
            dataKey = Uri.UnescapeDataString(dataKey);
            lock (_lock)
            {
                if (SessionOwner(context) is not { } owner) return Error(401, "invalid_session");
                return owner.Items.Remove(dataKey) ? Results.Json(new { success = true }) : Error(404, "item_not_found");
            }
        });

        api.MapGet("/storage/items", (HttpContext context) =>
        {
            lock (_lock)
            {
                if (SessionOwner(context) is not { } owner) return Error(401, "invalid_session");
                var items = owner.Items.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => new
                {
                    data_key = p.Key,
                    content_type = p.Value.ContentType,
                    size_bytes = p.Value.Ciphertext.Length,
                    version = p.Value.Version,
                    updated_at = p.Value.UpdatedAt
                }).ToArray();
                return Results.Json(new { items });
            }
        });
    }

    private void MailStorageCode(string ownerId)
    {
        var code = SendCode(ownerId, "Your storage verification code");
        lock (_lock) _storageOwners[ownerId].PendingCode = code;
    }

    /// <summary>Issues a session; call under <c>_lock</c>.</summary>
    private IResult NewStorageSession(string ownerId)
    {
        var token = NewToken();
        var expiresAt = DateTime.UtcNow + StorageSessionLifetime;
        _storageSessions[token] = new StorageSession(ownerId, expiresAt);
        return Results.Json(new { storage_token = token, expires_at = expiresAt });
    }

    /// <summary>The owner of the request's unexpired session, or null; call under <c>_lock</c>.</summary>
    private StorageOwner? SessionOwner(HttpContext context) =>
        Bearer(context) is { } token && _storageSessions.TryGetValue(token, out var session) && session.ExpiresAt > DateTime.UtcNow
            ? _storageOwners.GetValueOrDefault(session.OwnerId)
            : null;
}
