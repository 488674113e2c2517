namespace McpToolkit.JsonRpc;

// Base JSON-RPC message type
public abstract class JsonRpcMessage;

// Concrete implementation of JSON-RPC request
public class JsonRpcRequest : JsonRpcMessage
{
    /// <summary>
    /// This MUST always be set to "2.0".
    /// </summary>
    public string JsonRpc { get; set; } = "2.0";

    /// <summary>
    /// An identifier established by the Client that MUST contain a String, Number, or NULL value if included.
    /// If it is not included it is assumed to be a notification.
    /// The value SHOULD normally not be Null and Numbers SHOULD NOT contain fractional parts
    /// </summary>
    public object? Id { get; set; }

    /// <summary>
    /// A String containing the name of the method to be invoked.
    /// </summary>
    public string Method { get; init; } = string.Empty;

    /// <summary>
    /// A Structured value that holds the parameter values to be used during the invocation of the method.
    /// </summary>
    public Dictionary<string, object>? Params { get; init; }
}

// Concrete implementation of JSON-RPC notification
public class JsonRpcNotification : JsonRpcMessage
{
    /// <summary>
    /// This MUST always be set to "2.0".
    /// </summary>
    public string JsonRpc { get; set; } = "2.0";

    /// <summary>
    /// A String containing the name of the method to be invoked.
    /// </summary>
    public string Method { get; init; } = string.Empty;

    /// <summary>
    /// A Structured value that holds the parameter values to be used during the invocation of the method.
    /// </summary>
    public Dictionary<string, object>? Params { get; init; }
}

// Concrete implementation of JSON-RPC error response
public class JsonRpcError : JsonRpcMessage
{
    /// <summary>
    /// This member is REQUIRED.
    /// It MUST be the same as the value of the id member in the Request Object.
    /// If there was an error in detecting the id in the Request object (e.g. Parse error/Invalid Request),
    /// it MUST be Null.
    /// </summary>
    public object? Id { get; init; }

    /// <summary>
    /// This member is REQUIRED.
    /// A Number that indicates the error type that occurred.
    /// This MUST be an integer.
    /// </summary>
    public int Code { get; init; }

    /// <summary>
    /// This member is REQUIRED.
    /// A String providing a short description of the error.
    /// </summary>
    public string Message { get; init; } = string.Empty;

    /// <summary>
    /// This member is OPTIONAL.
    /// A Primitive or Structured value that contains additional information about the error.
    /// The value of this member is defined by the Server
    /// (e.g. detailed error information, nested errors etc.).
    /// </summary>
    public object? Data { get; init; }
}

// Concrete implementation of JSON-RPC response
public class JsonRpcResponse : JsonRpcMessage
{
    /// <summary>
    /// This MUST always be set to "2.0".
    /// </summary>
    public string JsonRpc { get; set; } = "2.0";

    /// <summary>
    /// An identifier established by the Client that MUST contain a String, Number, or NULL value if included.
    /// If it is not included it is assumed to be a notification.
    /// The value SHOULD normally not be Null and Numbers SHOULD NOT contain fractional parts
    /// </summary>
    public object? Id { get; init; }

    /// <summary>
    /// This member is REQUIRED on success.
    /// This member MUST NOT exist if there was an error invoking the method.
    /// The value of this member is determined by the method invoked on the Server.
    /// </summary>
    public Dictionary<string, object>? Result { get; init; }

    /// <summary>
    /// This member is REQUIRED on error.
    /// This member MUST NOT exist if there was no error triggered during invocation.
    /// </summary>
    public JsonRpcError? Error { get; init; }
}
