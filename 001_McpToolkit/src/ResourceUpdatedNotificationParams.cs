using System.Text.Json;
using System.Text.Json.Serialization;

namespace McpToolkit
{
    /// <summary>
    /// The parameters of a notification that a resource has been updated.
    /// </summary>
    public sealed partial class ResourceUpdatedNotificationParams
    {
        /// <summary>
        /// Gets the URI for this resource.
        /// </summary>
        [JsonPropertyName("uri")]
        public string Uri { get; init; } = string.Empty;
    }
}
