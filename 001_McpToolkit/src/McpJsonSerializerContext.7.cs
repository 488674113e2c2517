/*
 * Declares a compile-time System.Text.Json serializer context for the JSON-RPC envelope types and
 * the protocol's request, result, notification and capability payloads. The source generator reads
 * the attributes below and fills in the partial class with metadata for each type. Callers pass
 * this context, or one of its generated type-info properties, to JsonSerializer instead of relying
 * on runtime reflection. The options set here apply to every type the context handles.
 */
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using McpToolkit.JsonRpc;

namespace McpToolkit
{
    // Default generation mode emits both metadata and fast-path serialization code.
    // WhenWritingNull drops any null-valued property from the output, so optional protocol fields
    // are left out rather than written as null. WriteIndented false keeps each message on one
    // compact line. Each JsonSerializable entry registers a root type, and types reachable through
    // its properties also get metadata. A type serialized on its own through this context must be
    // listed, so a new message or payload type needs its own entry here. The body is empty because
    // the generator supplies the rest of the partial class.
    [JsonSourceGenerationOptions(
        GenerationMode = JsonSourceGenerationMode.Default,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        WriteIndented = false
    )]
    [JsonSerializable(typeof(JsonRpcMessage))]
    [JsonSerializable(typeof(JsonRpcRequest))]
    [JsonSerializable(typeof(JsonRpcResponse))]
    [JsonSerializable(typeof(JsonRpcNotification))]
    [JsonSerializable(typeof(JsonRpcError))]
    [JsonSerializable(typeof(Annotations))]
    [JsonSerializable(typeof(ToolAnnotations))]
    [JsonSerializable(typeof(CancelledNotificationParams))]
    [JsonSerializable(typeof(ClientCapabilities))]
    [JsonSerializable(typeof(ClientCapabilitiesRoots))]
    [JsonSerializable(typeof(CompleteRequestParams))]
    [JsonSerializable(typeof(CompleteResult))]
    [JsonSerializable(typeof(CompleteArgument))]
    [JsonSerializable(typeof(Reference))]
    [JsonSerializable(typeof(Completion))]
    [JsonSerializable(typeof(Content))]
    [JsonSerializable(typeof(EmptyResult))]
    [JsonSerializable(typeof(InitializeRequestParams))]
    [JsonSerializable(typeof(InitializeResult))]
    [JsonSerializable(typeof(InitializedNotificationParams))]
    [JsonSerializable(typeof(Implementation))]
    [JsonSerializable(typeof(NotificationParams))]
    [JsonSerializable(typeof(SetLevelRequestParams))]
    [JsonSerializable(typeof(LoggingMessageNotificationParams))]
    [JsonSerializable(typeof(PaginatedRequestParams))]
    [JsonSerializable(typeof(PaginatedResult))]
    [JsonSerializable(typeof(ProgressNotificationParams))]
    [JsonSerializable(typeof(ProgressToken))]
    [JsonSerializable(typeof(Prompt))]
    [JsonSerializable(typeof(PromptArgument))]
    [JsonSerializable(typeof(PromptMessage))]
    [JsonSerializable(typeof(GetPromptRequestParams))]
    [JsonSerializable(typeof(GetPromptResult))]
    [JsonSerializable(typeof(ListPromptsRequestParams))]
    [JsonSerializable(typeof(ListPromptsResult))]
    [JsonSerializable(typeof(PromptListChangedNotificationParams))]
    [JsonSerializable(typeof(RequestParams))]
    [JsonSerializable(typeof(RequestParamsMetadata))]
    [JsonSerializable(typeof(ResourceContents))]
    [JsonSerializable(typeof(Resource))]
    [JsonSerializable(typeof(ReadResourceRequestParams))]
    [JsonSerializable(typeof(ReadResourceResult))]
    [JsonSerializable(typeof(ListResourcesRequestParams))]
    [JsonSerializable(typeof(ListResourcesResult))]
    [JsonSerializable(typeof(ResourceUpdatedNotificationParams))]
    [JsonSerializable(typeof(ResourceTemplate))]
    [JsonSerializable(typeof(ListResourceTemplatesRequestParams))]
    [JsonSerializable(typeof(ListResourceTemplatesResult))]
    [JsonSerializable(typeof(Root))]
    [JsonSerializable(typeof(ListRootsRequestParams))]
    [JsonSerializable(typeof(ListRootsResult))]
    [JsonSerializable(typeof(RootsListChangedNotificationParams))]
    [JsonSerializable(typeof(CreateMessageRequestParams))]
    [JsonSerializable(typeof(CreateMessageResult))]
    [JsonSerializable(typeof(SamplingMessage))]
    [JsonSerializable(typeof(ModelPreferences))]
    [JsonSerializable(typeof(ModelHint))]
    [JsonSerializable(typeof(ServerCapabilities))]
    [JsonSerializable(typeof(ServerPromptsCapabilities))]
    [JsonSerializable(typeof(ServerResourcesCapabilities))]
    [JsonSerializable(typeof(ServerToolsCapabilities))]
    [JsonSerializable(typeof(Tool))]
    [JsonSerializable(typeof(CallToolRequestParams))]
    [JsonSerializable(typeof(CallToolResult))]
    [JsonSerializable(typeof(ListToolsRequestParams))]
    [JsonSerializable(typeof(ListToolsResult))]
    [JsonSerializable(typeof(ToolListChangedNotificationParams))]
    public partial class McpJsonSerializerContext : JsonSerializerContext;
}
