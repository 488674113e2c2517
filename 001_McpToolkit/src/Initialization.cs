using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Parameters for the initialize request.
/// </summary>
public class InitializeRequestParams : RequestParams
{
    /// <summary>
    /// The latest version of the Model Context Protocol that the client supports.
    /// The client MAY decide to support older versions as well.
    /// </summary>
    public required string ProtocolVersion { get; set; }

    /// <summary>
    /// The capabilities the client supports.
    /// </summary>
    public required ClientCapabilities Capabilities { get; set; }

    /// <summary>
    /// Information about the client implementation.
    /// </summary>
    public required Implementation ClientInfo { get; set; }
}

/// <summary>
/// Result for the initialize request.
/// </summary>
public class InitializeResult : Result
{
    /// <summary>
    /// The version of the Model Context Protocol that the server wants to use.
    /// </summary>
    public required string ProtocolVersion { get; set; }

    /// <summary>
    /// The capabilities the server supports.
    /// </summary>
    public required ServerCapabilities Capabilities { get; set; }

    /// <summary>
    /// Information about the server implementation.
    /// </summary>
    public required Implementation ServerInfo { get; set; }

    /// <summary>
    /// Instructions describing how to use the server and its features.
    /// </summary>
    public string? Instructions { get; set; }
}

/// <summary>
/// Notification parameters for initialized notification.
/// </summary>
public class InitializedNotificationParams : NotificationParams
{
    // This notification has no parameters according to the spec
}

/// <summary>
/// Information about a client or server implementation.
/// </summary>
public class Implementation
{
    /// <summary>
    /// The implementation name.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// The implementation version.
    /// </summary>
    public required string Version { get; set; }
}
