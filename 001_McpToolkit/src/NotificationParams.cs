using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Base notification parameters.
/// </summary>
public class NotificationParams
{
}
