using System.Text.Json.Serialization;

namespace McpToolkit.JsonRpc;

/// <summary>
/// Represents a JSON-RPC 2.0 message that can be a request, response, or notification.
/// </summary>
public abstract class JsonRpcMessage
{
    /// <summary>
    /// JSON-RPC version. Always "2.0".
    /// </summary>
    [JsonPropertyName("jsonrpc")]
    public string JsonRpc { get; set; } = "2.0";
}

/// <summary>
/// Represents a JSON-RPC 2.0 request message.
/// </summary>
public class JsonRpcRequest : JsonRpcMessage
{
    /// <summary>
    /// Request identifier. Can be string, number, or null for notifications.
    /// </summary>
    public object? Id { get; set; }

    /// <summary>
    /// Method name to invoke.
    /// </summary>
    public string Method { get; set; } = null!;

    /// <summary>
    /// Method parameters as JSON element.
    /// </summary>
    public object? Params { get; set; }

    /// <summary>
    /// Progress token for progress notifications.
    /// </summary>
    public object? ProgressToken { get; set; }
}

/// <summary>
/// Represents a JSON-RPC 2.0 response message.
/// </summary>
public class JsonRpcResponse : JsonRpcMessage
{
    /// <summary>
    /// Request identifier matching the original request.
    /// </summary>
    public object? Id { get; set; }

    /// <summary>
    /// Successful result data.
    /// </summary>
    public object? Result { get; set; }

    /// <summary>
    /// Error information if the request failed.
    /// </summary>
    public JsonRpcError? Error { get; set; }
}

/// <summary>
/// Represents a JSON-RPC 2.0 notification message.
/// </summary>
public class JsonRpcNotification : JsonRpcMessage
{
    /// <summary>
    /// Method name for the notification.
    /// </summary>
    public string Method { get; set; } = null!;

    /// <summary>
    /// Notification parameters as JSON element.
    /// </summary>
    public object? Params { get; set; }
}

/// <summary>
/// Represents a JSON-RPC 2.0 error object.
/// </summary>
public class JsonRpcError
{
    /// <summary>
    /// Error code indicating the error type.
    /// </summary>
    public int Code { get; set; }

    /// <summary>
    /// Human-readable error message.
    /// </summary>
    public string Message { get; set; } = null!;

    /// <summary>
    /// Additional error data.
    /// </summary>
    public object? Data { get; set; }
}
