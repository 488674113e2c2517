using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Request to get a prompt.
/// </summary>
public class GetPromptRequestParams : RequestParams
{
    /// <summary>
    /// The name of the prompt or prompt template.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// Arguments to use for templating the prompt.
    /// </summary>
    public IDictionary<string, string>? Arguments { get; set; }
}

/// <summary>
/// Result for getting a prompt.
/// </summary>
public class GetPromptResult : Result
{
    /// <summary>
    /// An optional description for the prompt.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// The prompt messages.
    /// </summary>
    public required PromptMessage[] Messages { get; set; }
}

/// <summary>
/// Request to list prompts.
/// </summary>
public class ListPromptsRequestParams : PaginatedRequestParams
{
    // Inherits cursor from PaginatedRequestParams
}

/// <summary>
/// Result for listing prompts.
/// </summary>
public class ListPromptsResult : PaginatedResult
{
    /// <summary>
    /// The available prompts.
    /// </summary>
    public required Prompt[] Prompts { get; set; }
}

/// <summary>
/// Notification parameters for prompt list changes.
/// </summary>
public class PromptListChangedNotificationParams : NotificationParams
{
    // This notification has no parameters according to the spec
}
