using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Request to create message using language model.
/// </summary>
public class CreateMessageRequestParams : RequestParams
{
    /// <summary>
    /// The conversation messages to send to the LLM.
    /// </summary>
    public required SamplingMessage[] Messages { get; set; }

    /// <summary>
    /// An optional system prompt.
    /// </summary>
    public string? SystemPrompt { get; set; }

    /// <summary>
    /// A request to include context from one or more MCP servers.
    /// </summary>
    public IncludeContext? IncludeContext { get; set; }

    /// <summary>
    /// The sampling temperature.
    /// </summary>
    public double? Temperature { get; set; }

    /// <summary>
    /// The maximum number of tokens to sample.
    /// </summary>
    public required int MaxTokens { get; set; }

    /// <summary>
    /// Sequences that will cause the model to stop generating.
    /// </summary>
    public string[]? StopSequences { get; set; }

    /// <summary>
    /// Optional metadata to pass through to the LLM provider.
    /// </summary>
    public object? Metadata { get; set; }

    /// <summary>
    /// The server's preferences for which model to select.
    /// </summary>
    public ModelPreferences? ModelPreferences { get; set; }
}

/// <summary>
/// Result for creating message using language model.
/// </summary>
public class CreateMessageResult : Result
{
    /// <summary>
    /// The name of the model that generated the message.
    /// </summary>
    public required string Model { get; set; }

    /// <summary>
    /// The reason why sampling stopped.
    /// </summary>
    public string? StopReason { get; set; }

    /// <summary>
    /// The role of the message.
    /// </summary>
    public required Role Role { get; set; }

    /// <summary>
    /// The content of the message.
    /// </summary>
    public required object Content { get; set; }
}

/// <summary>
/// A message in a sampling conversation.
/// </summary>
public class SamplingMessage
{
    /// <summary>
    /// The role of the message.
    /// </summary>
    public required Role Role { get; set; }

    /// <summary>
    /// The content of the message.
    /// </summary>
    public required object Content { get; set; }
}

/// <summary>
/// Preferences for model selection.
/// </summary>
public class ModelPreferences
{
    /// <summary>
    /// Hints for which model to select.
    /// </summary>
    public ModelHint[]? Hints { get; set; }

    /// <summary>
    /// How much to prioritize cost when selecting a model.
    /// </summary>
    public double? CostPriority { get; set; }

    /// <summary>
    /// How much to prioritize sampling speed when selecting a model.
    /// </summary>
    public double? SpeedPriority { get; set; }

    /// <summary>
    /// How much to prioritize intelligence and capabilities when selecting a model.
    /// </summary>
    public double? IntelligencePriority { get; set; }
}

/// <summary>
/// Hints for model selection.
/// </summary>
public class ModelHint
{
    /// <summary>
    /// A hint for a model name.
    /// </summary>
    public string? Name { get; set; }
}

/// <summary>
/// Which MCP servers' context to include in a sampling request.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<IncludeContext>))]
public enum IncludeContext
{
    /// <summary>
    /// No context.
    /// </summary>
    [JsonStringEnumMemberName("none")]
    None,

    /// <summary>
    /// Context from the server that sent the request.
    /// </summary>
    [JsonStringEnumMemberName("thisServer")]
    ThisServer,

    /// <summary>
    /// Context from all servers the client is connected to.
    /// </summary>
    [JsonStringEnumMemberName("allServers")]
    AllServers,
}
