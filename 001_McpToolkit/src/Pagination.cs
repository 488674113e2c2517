using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base parameters for requests that support pagination.
/// </summary>
public class PaginatedRequestParams : RequestParams
{
    /// <summary>
    /// An opaque token representing the current pagination position.
    /// </summary>
    [JsonPropertyName("cursor")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Cursor { get; init; }
}

/// <summary>
/// Base result for responses that support pagination.
/// </summary>
public class PaginatedResult : Result
{
    /// <summary>
    /// An opaque token representing the pagination position after the last returned result.
    /// </summary>
    [JsonPropertyName("nextCursor")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? NextCursor { get; init; }
}
