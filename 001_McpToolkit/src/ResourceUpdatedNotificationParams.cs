using System.Text.Json;
using System.Text.Json.Serialization;

namespace McpToolkit
{
    /// <summary>
    /// The parameters of a notification that a resource has been updated.
    /// </summary>
    public sealed record ResourceUpdatedNotificationParams
    {
        /// <summary>
        /// Gets the URI for this resource.
        /// </summary>
        [JsonPropertyName("uri")]
        public string Uri { get; init; } = string.Empty;

        /// <summary>
        /// Gets the metadata attached to this notification.
        /// </summary>
        [JsonPropertyName("_meta"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public JsonElement? Meta { get; init; }
    }
}
