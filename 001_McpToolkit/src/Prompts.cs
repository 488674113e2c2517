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

/// <summary>
/// A prompt or prompt template that the server offers.
/// </summary>
public class Prompt
{
    /// <summary>
    /// The name of the prompt or prompt template.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// An optional description of what this prompt provides.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// A list of arguments to use for templating the prompt.
    /// </summary>
    public PromptArgument[]? Arguments { get; set; }
}

/// <summary>
/// Describes an argument that a prompt template can accept.
/// </summary>
public class PromptArgument
{
    /// <summary>
    /// The name of the argument.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// A human-readable description of the argument.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Whether this argument must be provided.
    /// </summary>
    public bool? Required { get; set; }
}

/// <summary>
/// Describes a message returned as part of a prompt.
/// </summary>
public class PromptMessage
{
    /// <summary>
    /// The role of the message.
    /// </summary>
    [JsonPropertyName("role")]
    public required Role Role { get; init; }

    /// <summary>
    /// The content of the message.
    /// </summary>
    [JsonPropertyName("content")]
    public required Content Content { get; init; }
}
