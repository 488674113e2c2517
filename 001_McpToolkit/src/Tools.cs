using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Defines a tool that the client can call.
/// </summary>
public class Tool
{
    /// <summary>
    /// The name of the tool.
    /// </summary>
    public required string Name { get; set; }
}

/// <summary>
/// Additional tool properties which are optional hints for clients.
/// </summary>
public class ToolAnnotations
{
    /// <summary>
    /// A human-readable title for the tool.
    /// </summary>
    [JsonPropertyName("title")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Title { get; init; }

    /// <summary>
    /// If true, the tool does not modify its environment.
    /// </summary>
    [JsonPropertyName("readOnlyHint")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? ReadOnlyHint { get; init; }

    /// <summary>
    /// If true, the tool may perform destructive updates to its environment.
    /// </summary>
    [JsonPropertyName("destructiveHint")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? DestructiveHint { get; init; }

    /// <summary>
    /// If true, calling the tool repeatedly with the same arguments has no additional effect on its environment.
    /// </summary>
    [JsonPropertyName("idempotentHint")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IdempotentHint { get; init; }

    /// <summary>
    /// If true, the tool may interact with an "open world" of external entities.
    /// </summary>
    [JsonPropertyName("openWorldHint")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? OpenWorldHint { get; init; }
}
