using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base class for content types.
/// </summary>
public class Content
{
}
