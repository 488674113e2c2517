using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Optional annotations for the client. The client can use annotations to inform how objects are used or displayed.
/// </summary>
public class Annotations
{
    /// <summary>
    /// Describes who the intended customer of this object or data is.
    /// </summary>
    public Role[]? Audience { get; set; }

    /// <summary>
    /// Describes how important this resource is.
    /// 1 = most important (effectively required), 0 = least important (entirely optional).
    /// </summary>
    public double? Priority { get; set; }

    /// <summary>
    /// The moment the resource was last modified, as an ISO 8601 formatted string.
    /// </summary>
    public string? LastModified { get; set; }
}
