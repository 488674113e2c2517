using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// A root directory or file that the server can operate on.
/// </summary>
public class Root
{
    /// <summary>
    /// The URI identifying the root. This must start with file:// for now.
    /// </summary>
    [JsonPropertyName("uri")]
    public required string Uri { get; init; }

    /// <summary>
    /// An optional name for the root.
    /// </summary>
    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Name { get; init; }
}

/// <summary>
/// Request to list roots.
/// </summary>
public class ListRootsRequestParams : RequestParams
{
    // This request has no additional parameters according to the spec
}

/// <summary>
/// Result for listing roots.
/// </summary>
public class ListRootsResult : Result
{
    /// <summary>
    /// The available roots.
    /// </summary>
    [JsonPropertyName("roots")]
    public required Root[] Roots { get; init; }
}

/// <summary>
/// Notification parameters for root list changes.
/// </summary>
public class RootsListChangedNotificationParams : NotificationParams
{
    // This notification has no parameters according to the spec
}
