using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace McpToolkit
{
    /// <summary>
    /// The contents of a specific resource or sub-resource.
    /// </summary>
    /// <remarks>
    /// This type can represent either text or binary data.
    /// Check the <see cref="MimeType"/> to determine how to interpret the content.
    /// </remarks>
    public partial class ResourceContents
    {
        /// <summary>
        /// Gets the URI of this resource.
        /// </summary>
        [JsonPropertyName("uri")]
        public required string Uri { get; init; }

        /// <summary>
        /// Gets the MIME type of this resource, if known.
        /// </summary>
        [JsonPropertyName("mimeType"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? MimeType { get; init; }

        /// <summary>
        /// Gets or sets the text of the item. This must only be set if the item can actually be represented as text (not binary data).
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Text { get; init; }

        /// <summary>
        /// Gets or sets a base64-encoded string representing the binary data of the item.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Blob { get; init; }

        /// <summary>
        /// Gets the <see cref="Blob"/> content decoded as UTF-8, or <see cref="Text"/> when there is no blob.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
        public string? DecodedText => 
            Blob is string blob ? Encoding.UTF8.GetString(Convert.FromBase64String(blob)) : 
            Text;
#pragma warning disable CA1720 // Identifier contains type name
        /// <summary>
        /// Gets the <see cref="Blob"/> content decoded from base64, or <see langword="null"/> when there is no blob.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
        public byte[]? DecodedData => 
#pragma warning disable CA2000 // Dispose objects before losing scope
            Blob is string blob ? Convert.FromBase64String(blob) : null;
#pragma warning restore CA2000 // Dispose objects before losing scope
#pragma warning restore CA1720 // Identifier contains type name
    }
}
