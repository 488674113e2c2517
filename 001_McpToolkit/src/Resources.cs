using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base class for resource contents.
/// </summary>
public partial class ResourceContents
{
}

/// <summary>
/// Represents a known resource that the server is capable of reading.
/// </summary>
public partial class Resource
{
}

/// <summary>
/// Request to read a resource.
/// </summary>
public class ReadResourceRequestParams : RequestParams
{
    /// <summary>
    /// The URI of the resource to read.
    /// </summary>
    public required string Uri { get; set; }
}

/// <summary>
/// Result for reading a resource.
/// </summary>
public class ReadResourceResult : Result
{
    /// <summary>
    /// The resource contents.
    /// </summary>
    public required ResourceContents[] Contents { get; set; }
}

/// <summary>
/// Request to list resources.
/// </summary>
public class ListResourcesRequestParams : PaginatedRequestParams
{
    // Inherits cursor from PaginatedRequestParams
}

/// <summary>
/// Result for listing resources.
/// </summary>
public class ListResourcesResult : PaginatedResult
{
    /// <summary>
    /// The available resources.
    /// </summary>
    public required Resource[] Resources { get; set; }
}

/// <summary>
/// Notification parameters for resource updates.
/// </summary>
public partial class ResourceUpdatedNotificationParams : NotificationParams
{
}

/// <summary>
/// A resource template for dynamic resources.
/// </summary>
public partial class ResourceTemplate
{
}

/// <summary>
/// Request to list resource templates.
/// </summary>
public class ListResourceTemplatesRequestParams : PaginatedRequestParams
{
    // Inherits cursor from PaginatedRequestParams
}

/// <summary>
/// Result for listing resource templates.
/// </summary>
public class ListResourceTemplatesResult : PaginatedResult
{
    /// <summary>
    /// The available resource templates.
    /// </summary>
    public required ResourceTemplate[] ResourceTemplates { get; set; }
}
