using System.Text.Json;
using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base request parameters.
/// </summary>
public class RequestParams
{
    /// <summary>
    /// Request metadata.
    /// </summary>
    [JsonPropertyName("_meta")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public RequestParamsMetadata? Meta { get; init; }
}

/// <summary>
/// Request metadata.
/// </summary>
public class RequestParamsMetadata
{
    /// <summary>
    /// A progress token, used to associate progress notifications with the original request.
    /// </summary>
    [JsonPropertyName("progressToken")]
    public ProgressToken? ProgressToken { get; set; }
}

/// <summary>
/// A progress token, used to associate progress notifications with the original request.
/// </summary>
[JsonConverter(typeof(ProgressTokenConverter))]
public class ProgressToken
{
    /// <summary>
    /// Creates a token with a string value.
    /// </summary>
    private ProgressToken(string value)
    {
        // Only one of StringValue and IntValue is ever set; the other stays null, so readers must
        // test which is non-null to learn the token's kind. This constructor leaves IntValue null.
        StringValue = value;
    }

    /// <summary>
    /// Creates a token with an integer value.
    /// </summary>
    private ProgressToken(long value)
    {
        // Mirror of the string constructor: IntValue is set and StringValue stays null. Both are
        // get-only, so a token never changes kind after From creates it.
        IntValue = value;
    }

    /// <summary>
    /// String token value
    /// </summary>
    public static ProgressToken From(string value) => new(value);
    
    /// <summary>
    /// Integer token value
    /// </summary>
    public static ProgressToken From(long value) => new(value);
    
    /// <summary>
    /// Token value as string.
    /// </summary>
    public string? StringValue { get; }
    
    /// <summary>
    /// Token value as integer.
    /// </summary>
    public long? IntValue { get; }
}

/// <summary>
/// Writes a <see cref="ProgressToken"/> as the plain JSON string or number the protocol sends, and reads it back.
/// </summary>
public sealed class ProgressTokenConverter : JsonConverter<ProgressToken>
{
    /// <inheritdoc />
    public override ProgressToken Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType switch
        {
            JsonTokenType.String => ProgressToken.From(reader.GetString()!),
            JsonTokenType.Number => ProgressToken.From(reader.GetInt64()),
            _ => throw new JsonException("A progress token must be a string or an integer."),
        };

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, ProgressToken value, JsonSerializerOptions options)
    {
        if (value.StringValue is string text)
        {
            writer.WriteStringValue(text);
        }
        else
        {
            writer.WriteNumberValue(value.IntValue.GetValueOrDefault());
        }
    }
}

/// <summary>
/// A uniquely identifying ID for a request in JSON-RPC: a string or an integer.
/// </summary>
[JsonConverter(typeof(RequestIdConverter))]
public class RequestId
{
    /// <summary>
    /// Creates an ID with a string value.
    /// </summary>
    private RequestId(string value) => StringValue = value;

    /// <summary>
    /// Creates an ID with an integer value.
    /// </summary>
    private RequestId(long value) => IntValue = value;

    /// <summary>
    /// String ID value
    /// </summary>
    public static RequestId From(string value) => new(value);

    /// <summary>
    /// Integer ID value
    /// </summary>
    public static RequestId From(long value) => new(value);

    /// <summary>
    /// ID value as string.
    /// </summary>
    public string? StringValue { get; }

    /// <summary>
    /// ID value as integer.
    /// </summary>
    public long? IntValue { get; }
}

/// <summary>
/// Writes a <see cref="RequestId"/> as the plain JSON string or number the protocol sends, and reads it back.
/// </summary>
public sealed class RequestIdConverter : JsonConverter<RequestId>
{
    /// <inheritdoc />
    public override RequestId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType switch
        {
            JsonTokenType.String => RequestId.From(reader.GetString()!),
            JsonTokenType.Number => RequestId.From(reader.GetInt64()),
            _ => throw new JsonException("A request ID must be a string or an integer."),
        };

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, RequestId value, JsonSerializerOptions options)
    {
        if (value.StringValue is string text)
        {
            writer.WriteStringValue(text);
        }
        else
        {
            writer.WriteNumberValue(value.IntValue.GetValueOrDefault());
        }
    }
}

/// <summary>
/// The sender or recipient of messages and data in a conversation.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<Role>))]
public enum Role
{
    /// <summary>
    /// The user.
    /// </summary>
    [JsonStringEnumMemberName("user")]
    User,

    /// <summary>
    /// The assistant.
    /// </summary>
    [JsonStringEnumMemberName("assistant")]
    Assistant,
}

/// <summary>
/// Base result type for MCP responses.
/// </summary>
public class Result
{
}
