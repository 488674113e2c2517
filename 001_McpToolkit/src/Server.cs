using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Capabilities that a server may support.
/// </summary>
public class ServerCapabilities
{
    /// <summary>
    /// Experimental, non-standard capabilities that the server supports.
    /// </summary>
    public IDictionary<string, object>? Experimental { get; set; }

    /// <summary>
    /// Present if the server supports sending log messages to the client.
    /// </summary>
    public object? Logging { get; set; }

    /// <summary>
    /// Present if the server offers any prompt templates.
    /// </summary>
    public ServerPromptsCapabilities? Prompts { get; set; }

    /// <summary>
    /// Present if the server offers any resources to read.
    /// </summary>
    public ServerResourcesCapabilities? Resources { get; set; }

    /// <summary>
    /// Present if the server offers any tools to call.
    /// </summary>
    public ServerToolsCapabilities? Tools { get; set; }
}

/// <summary>
/// Prompts-specific server capabilities.
/// </summary>
public class ServerPromptsCapabilities
{
    /// <summary>
    /// Whether this server supports notifications for changes to the prompt list.
    /// </summary>
    public bool? ListChanged { get; set; }
}

/// <summary>
/// Resources-specific server capabilities.
/// </summary>
public class ServerResourcesCapabilities
{
    /// <summary>
    /// Whether this server supports notifications for changes to the resource list.
    /// </summary>
    public bool? ListChanged { get; set; }

    /// <summary>
    /// Whether subscriptions are supported.
    /// </summary>
    public bool? Subscribe { get; set; }
}

/// <summary>
/// Tools-specific server capabilities.
/// </summary>
public class ServerToolsCapabilities
{
    /// <summary>
    /// Whether this server supports notifications for changes to the tool list.
    /// </summary>
    public bool? ListChanged { get; set; }
}
