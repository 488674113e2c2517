using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base class for content types.
/// </summary>
public class Content
{
    /// <summary>
    /// The content type, such as "text" or "image".
    /// </summary>
    [JsonPropertyName("type")]
    public required string Type { get; init; }

    /// <summary>
    /// The text of a text content.
    /// </summary>
    [JsonPropertyName("text")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Text { get; init; }
}
