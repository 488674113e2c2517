using System.Text.Json.Serialization;

namespace drarenix.Tools.Sync;

/// <summary>What the enrolled device shows: the QR text and the session it belongs to.</summary>
public sealed record PairingQrPayload(string ScanUri, string SessionToken, DateTime ExpiresAt);

/// <summary>
/// Outcome of one side of a pairing; <see cref="DeviceId"/> is the joiner's new id, set only on its
/// side, and <see cref="Error"/> says why when <see cref="Ok"/> is false.
/// </summary>
public sealed record PairingCompletionResult(bool Ok, string? DeviceId, string? Error);

/// <summary>Reply of group creation and of pairing finalisation.</summary>
public sealed class DeviceRegistrationResult
{
    [JsonPropertyName("device_token")]
    public string DeviceToken { get; set; } = "";

    [JsonPropertyName("device_id")]
    public string DeviceId { get; set; } = "";
}

public sealed class PairingStartResult
{
    [JsonPropertyName("session_token")]
    public string SessionToken { get; set; } = "";

    [JsonPropertyName("expires_at")]
    public DateTime ExpiresAt { get; set; }
}

/// <summary>Status is pending, joined or completed; the joiner's key is set from joined on.</summary>
public sealed class PairingStatusResult
{
    [JsonPropertyName("status")]
    public string Status { get; set; } = "";

    [JsonPropertyName("joiner_pub_key")]
    public string? JoinerPubKey { get; set; }
}

public sealed class PairingJoinResult
{
    [JsonPropertyName("initiator_pub_key")]
    public string InitiatorPubKey { get; set; } = "";
}

/// <summary>The wrapped group key is set once the status is completed.</summary>
public sealed class CollectKeyResult
{
    [JsonPropertyName("status")]
    public string Status { get; set; } = "";

    [JsonPropertyName("wrapped_group_key")]
    public string? WrappedGroupKey { get; set; }
}

public sealed class PublishMessageResult
{
    [JsonPropertyName("seq")]
    public long? Seq { get; set; }
}

/// <summary>When <see cref="ResyncRequired"/> is true, <see cref="Messages"/> is empty.</summary>
public sealed class PollMessagesResult
{
    [JsonPropertyName("resync_required")]
    public bool ResyncRequired { get; set; }

    [JsonPropertyName("messages")]
    public SyncMessage[] Messages { get; set; } = Array.Empty<SyncMessage>();
}

/// <summary>One relayed message; the ciphertext is base64.</summary>
public sealed class SyncMessage
{
    [JsonPropertyName("seq")]
    public long Seq { get; set; }

    [JsonPropertyName("ciphertext")]
    public string Ciphertext { get; set; } = "";

    [JsonPropertyName("content_type")]
    public string ContentType { get; set; } = "";

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }
}
