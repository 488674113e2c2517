using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Defines a tool that the client can call.
/// </summary>
public class Tool
{
    /// <summary>
    /// The name of the tool.
    /// </summary>
    public required string Name { get; set; }
}

/// <summary>
/// Additional tool properties which are optional hints for clients.
/// </summary>
public class ToolAnnotations
{
}
