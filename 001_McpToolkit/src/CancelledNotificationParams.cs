using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// This notification can be sent by either side to indicate that it is cancelling a previously-issued request.
/// </summary>
public class CancelledNotificationParams : NotificationParams
{
    /// <summary>
    /// The ID of the request to cancel.
    /// </summary>
    public RequestId? RequestId { get; set; }

    /// <summary>
    /// An optional string describing the reason for the cancellation.
    /// This may be logged or presented to the user.
    /// </summary>
    public string? Reason { get; set; }
}
