using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Request to set the logging level.
/// </summary>
public class SetLevelRequestParams : RequestParams
{
    /// <summary>
    /// The level of logging that the client wants to receive from the server.
    /// </summary>
    public required LoggingLevel Level { get; set; }
}

/// <summary>
/// Notification of a log message.
/// </summary>
public class LoggingMessageNotificationParams : NotificationParams
{
    /// <summary>
    /// The severity level of this log message.
    /// </summary>
    public required LoggingLevel Level { get; set; }

    /// <summary>
    /// An optional name of the logger issuing this message.
    /// </summary>
    public string? Logger { get; set; }

    /// <summary>
    /// The actual data to be logged.
    /// </summary>
    public required object Data { get; set; }
}
