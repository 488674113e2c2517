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

/// <summary>
/// An out-of-band notification used to inform the receiver of a progress update for a long-running request.
/// </summary>
public class ProgressNotificationParams : NotificationParams
{
    /// <summary>
    /// The progress token which was given in the initial request.
    /// </summary>
    public required ProgressToken ProgressToken { get; set; }

    /// <summary>
    /// The progress thus far. This should increase every time progress is made, even if the total is unknown.
    /// </summary>
    public required double Progress { get; set; }

    /// <summary>
    /// Total number of items to process (or total progress required), if known.
    /// </summary>
    public double? Total { get; set; }
}

/// <summary>
/// The severity of a log message, as in RFC 5424 (syslog).
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<LoggingLevel>))]
public enum LoggingLevel
{
    /// <summary>
    /// Detailed debugging information.
    /// </summary>
    [JsonStringEnumMemberName("debug")]
    Debug,

    /// <summary>
    /// General informational messages.
    /// </summary>
    [JsonStringEnumMemberName("info")]
    Info,

    /// <summary>
    /// Normal but significant events.
    /// </summary>
    [JsonStringEnumMemberName("notice")]
    Notice,

    /// <summary>
    /// Warning conditions.
    /// </summary>
    [JsonStringEnumMemberName("warning")]
    Warning,

    /// <summary>
    /// Error conditions.
    /// </summary>
    [JsonStringEnumMemberName("error")]
    Error,

    /// <summary>
    /// Critical conditions.
    /// </summary>
    [JsonStringEnumMemberName("critical")]
    Critical,

    /// <summary>
    /// Action must be taken immediately.
    /// </summary>
    [JsonStringEnumMemberName("alert")]
    Alert,

    /// <summary>
    /// The system is unusable.
    /// </summary>
    [JsonStringEnumMemberName("emergency")]
    Emergency,
}
