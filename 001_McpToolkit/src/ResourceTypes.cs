using System.Text.Json;
using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>A known resource that the server is capable of reading.</summary>
public sealed partial class Resource
{
    /// <summary>The URI of this resource.</summary>
    [JsonPropertyName("uri")]
    public required string Uri { get; init; }

    /// <summary>A human-readable name for this resource.</summary>
    [JsonPropertyName("name")]
    public required string Name { get; init; }

    /// <summary>An optional description.</summary>
    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Description { get; init; }

    /// <summary>The MIME type of this resource, if known.</summary>
    [JsonPropertyName("mimeType")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? MimeType { get; init; }

    /// <summary>The size of the raw resource content, if known, in bytes.</summary>
    [JsonPropertyName("size")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? Size { get; init; }

    /// <summary>Optional annotations for the resource.</summary>
    [JsonPropertyName("annotations")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Annotations? Annotations { get; init; }
}

/// <summary>The contents of a specific resource or sub-resource.</summary>
public partial class ResourceContents
{
}
