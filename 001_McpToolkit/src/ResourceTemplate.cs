using System.Text.Json.Serialization;

namespace McpToolkit
{
    /// <summary>
    /// A known resource that the server is capable of reading.
    /// </summary>
    public sealed partial class ResourceTemplate
    {
        /// <summary>
        /// Gets a URI template (according to RFC 6570) that can be used to construct resource URIs.
        /// </summary>
        [JsonPropertyName("uriTemplate")]
        public required string UriTemplate { get; init; }

        /// <summary>
        /// Gets the name of the resource.
        /// </summary>
        [JsonPropertyName("name")]
        public required string Name { get; init; }

        /// <summary>
        /// Gets a description of what this resource represents.
        /// </summary>
        [JsonPropertyName("description"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Description { get; init; }

        /// <summary>
        /// Gets the MIME type of this resource, if known.
        /// </summary>
        [JsonPropertyName("mimeType"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? MimeType { get; init; }

        /// <summary>
        /// Gets the annotations describing the object.
        /// </summary>
        [JsonPropertyName("annotations"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Annotations? Annotations { get; init; }
    }
}
