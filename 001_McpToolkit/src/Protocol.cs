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
/// Base result type for MCP responses.
/// </summary>
public class Result
{
}
