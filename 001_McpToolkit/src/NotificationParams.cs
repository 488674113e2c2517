using System.Text.Json;
using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base notification parameters.
/// </summary>
public class NotificationParams
{
    /// <summary>
    /// Notification metadata.
    /// </summary>
    [JsonPropertyName("_meta")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Meta { get; init; }
}
