// Stand-in for the device-sync relay of the App Control Center API: sync groups and their device
// tokens, QR pairing sessions that pass a wrapped group key from an enrolled device to a new one,
// and each group's message stream (sequence, acknowledgements, a retained window).
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

namespace ControlCenterStub;

public sealed partial class ControlCenter
{
    private static readonly TimeSpan PairingLifetime = TimeSpan.FromMinutes(10);

    private readonly Dictionary<string, SyncDevice> _syncDevices = [];
    private readonly Dictionary<string, PairingSession> _pairings = [];

    /// <summary>Messages kept per group; older ones are dropped, and a device behind them must resync.</summary>
    public int SyncRetainedMessages { get; set; } = 500;

    private sealed class SyncGroup
    {
        public string OwnerEmail = "";
        public string? EmailCode;
        public bool EmailVerified;
        public long LastSeq;
        public readonly List<SyncMessage> Messages = [];
    }

    private sealed class SyncDevice(string id, string label, SyncGroup group)
    {
        public string Id { get; } = id;
        public string Label { get; } = label;
        public SyncGroup Group { get; } = group;
        public long AckedSeq { get; set; }
    }

    private sealed record SyncMessage(long Seq, string FromDevice, string Ciphertext, string ContentType, DateTime CreatedAt);

    private sealed class PairingSession(SyncDevice initiator, string initiatorPubKey)
    {
        public SyncDevice Initiator { get; } = initiator;
        public string InitiatorPubKey { get; } = initiatorPubKey;
        public DateTime ExpiresAt { get; } = DateTime.UtcNow + PairingLifetime;
        public string? JoinerPubKey;
        public string? WrappedGroupKey;
        public bool Finalized;
        public string Status => WrappedGroupKey is not null ? "completed" : JoinerPubKey is not null ? "joined" : "pending";
    }

    partial void MapSync(RouteGroupBuilder api)
    {
        api.MapPost("/sync/groups", (JsonElement body) =>
        {
            var group = new SyncGroup { OwnerEmail = Str(body, "owner_email") };
            if (group.OwnerEmail.Length > 0)
                group.EmailCode = SendCode(group.OwnerEmail, "Verify your sync group email");
            var (token, id) = AddDevice(group, Str(body, "device_id"), Str(body, "device_label"));
            return Results.Json(new { device_token = token, device_id = id });
        });

        api.MapPost("/sync/groups/verify-email", (HttpContext context, JsonElement body) => WithDevice(context, device =>
        {
            var group = device.Group;
            if (group.EmailCode is null || group.EmailCode != Str(body, "code"))
                return Error(400, "invalid_code");
            group.EmailVerified = true;
            group.EmailCode = null;
            return Results.Json(new { success = true });
        }));

        api.MapPost("/sync/groups/resend-email", (HttpContext context) => WithDevice(context, device =>
        {
            var group = device.Group;
            if (group.OwnerEmail.Length == 0)
                return Error(400, "no_owner_email");
            group.EmailCode = SendCode(group.OwnerEmail, "Verify your sync group email");
            return Results.Json(new { success = true });
        }));

        api.MapPost("/sync/pairing", (HttpContext context, JsonElement body) => WithDevice(context, device =>
        {
            var token = NewToken();
            var session = _pairings[token] = new PairingSession(device, Str(body, "initiator_pub_key"));
            return Results.Json(new { session_token = token, expires_at = session.ExpiresAt.ToString("o") });
        }));

        api.MapGet("/sync/pairing/{s}", (HttpContext context, string s) => WithDevice(context, device =>
            InitiatorSession(s, device) is { } session
                ? Results.Json(new { status = session.Status, joiner_pub_key = session.JoinerPubKey })
                : Error(404, "unknown_session")));

        api.MapPost("/sync/pairing/{s}/join", (string s, JsonElement body) =>
        {
            lock (_lock)
            {
                if (LiveSession(s) is not { } session)
                    return Error(404, "unknown_session");
                if (session.JoinerPubKey is not null)
                    return Error(409, "already_joined");
                session.JoinerPubKey = Str(body, "joiner_pub_key");
                return Results.Json(new { initiator_pub_key = session.InitiatorPubKey });
            }
        });

        api.MapPost("/sync/pairing/{s}/deliver", (HttpContext context, string s, JsonElement body) => WithDevice(context, device =>
        {
            if (InitiatorSession(s, device) is not { } session)
                return Error(404, "unknown_session");
            if (session.Status != "joined")
                return Error(409, "not_joined");
            session.WrappedGroupKey = Str(body, "wrapped_group_key");
            return Results.Json(new { success = true });
        }));

        api.MapGet("/sync/pairing/{s}/collect", (string s) =>
        {
            lock (_lock)
                return LiveSession(s) is { } session
                    ? Results.Json(new { status = session.Status, wrapped_group_key = session.WrappedGroupKey })
                    : Error(404, "unknown_session");
        });

        api.MapPost("/sync/pairing/{s}/finalize", (string s, JsonElement body) =>
        {
            SyncGroup group;
            lock (_lock)
            {
                if (LiveSession(s) is not { } session)
                    return Error(404, "unknown_session");
                if (session.Status != "completed" || session.Finalized)
                    return Error(409, "not_deliverable");
                session.Finalized = true;
                group = session.Initiator.Group;
            }
            var (token, id) = AddDevice(group, Str(body, "device_id"), Str(body, "device_label"));
            return Results.Json(new { device_token = token, device_id = id });
        });

        api.MapPost("/sync/messages", (HttpContext context, JsonElement body) => WithDevice(context, device =>
        {
            var group = device.Group;
            var message = new SyncMessage(++group.LastSeq, device.Id, Str(body, "ciphertext"), Str(body, "content_type"), DateTime.UtcNow);
            group.Messages.Add(message);
            if (group.Messages.Count > SyncRetainedMessages)
                group.Messages.RemoveRange(0, group.Messages.Count - SyncRetainedMessages);
            return Results.Json(new { seq = message.Seq });
        }));

        api.MapGet("/sync/messages", (HttpContext context, [FromQuery(Name = "after_seq")] long afterSeq, int? limit) =>
            WithDevice(context, device =>
            {
                var group = device.Group;
                var oldest = group.Messages.Count > 0 ? group.Messages[0].Seq : group.LastSeq + 1;
                if (afterSeq < oldest - 1)
                    return Results.Json(new { resync_required = true, messages = Array.Empty<object>() });
                var messages = group.Messages
                    .Where(m => m.Seq > afterSeq && m.FromDevice != device.Id)
                    .Take(Math.Max(1, limit ?? 200))
                    .Select(m => new { seq = m.Seq, ciphertext = m.Ciphertext, content_type = m.ContentType, created_at = m.CreatedAt.ToString("o") })
                    .ToArray();
                return Results.Json(new { resync_required = false, messages });
            }));

        api.MapPost("/sync/messages/ack", (HttpContext context, JsonElement body) => WithDevice(context, device =>
        {
            if (!body.TryGetProperty("through_seq", out var through) || !through.TryGetInt64(out var seq))
                return Error(400, "missing_through_seq");
            device.AckedSeq = Math.Max(device.AckedSeq, seq);
            return Results.Json(new { success = true });
        }));
    }

    private (string Token, string Id) AddDevice(SyncGroup group, string deviceId, string label)
    {
        var token = NewToken();
        lock (_lock) _syncDevices[token] = new SyncDevice(deviceId, label, group);
        return (token, deviceId);
    }

    /// <summary>Runs <paramref name="action"/> under the lock for the device of the bearer token; 401 unknown_device otherwise.</summary>
    private IResult WithDevice(HttpContext context, Func<SyncDevice, IResult> action)
    {
        lock (_lock)
            return _syncDevices.TryGetValue(Bearer(context) ?? "", out var device) ? action(device) : Error(401, "unknown_device");
    }

    private PairingSession? LiveSession(string token) =>
        _pairings.TryGetValue(token, out var session) && session.ExpiresAt > DateTime.UtcNow ? session : null;

    private PairingSession? InitiatorSession(string token, SyncDevice device) =>
        LiveSession(token) is { } session && session.Initiator == device ? session : null;
}
