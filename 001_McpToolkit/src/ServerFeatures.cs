using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Request to call a tool.
/// </summary>
public class CallToolRequestParams : RequestParams
{
    /// <summary>
    /// The name of the tool to call.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// Arguments to pass to the tool.
    /// </summary>
    public IDictionary<string, object>? Arguments { get; set; }
}

/// <summary>
/// Result for calling a tool.
/// </summary>
public class CallToolResult : Result
{
    /// <summary>
    /// The result content.
    /// </summary>
    public required object[] Content { get; set; }

    /// <summary>
    /// Whether the tool call ended in an error.
    /// </summary>
    public bool IsError { get; set; }
}

/// <summary>
/// Request to list tools.
/// </summary>
public class ListToolsRequestParams : PaginatedRequestParams
{
    // Inherits cursor from PaginatedRequestParams
}

/// <summary>
/// Result for listing tools.
/// </summary>
public class ListToolsResult : PaginatedResult
{
    /// <summary>
    /// The available tools.
    /// </summary>
    [JsonPropertyName("tools")]
    public required Tool[] Tools { get; init; }
}

/// <summary>
/// Notification parameters for tool list changes.
/// </summary>
public class ToolListChangedNotificationParams : NotificationParams
{
    // This notification has no parameters according to the spec
}
