/*
 * Gives System.Text.Json compile-time generated serialization metadata for the JSON-RPC message
 * types and MCP schema types listed on the class below. The source generator fills in the empty
 * partial class, so callers pass this context, or one of its generated type-info properties, to
 * the serializer instead of relying on runtime reflection. Each listed type gets metadata, as does
 * any type reachable through its properties. A type that is neither listed nor reachable has no
 * metadata in this context, so a new root message type needs its own JsonSerializable entry here.
 */
using System.Text.Json.Serialization;

namespace McpToolkit;

// These options hold for every type in the context. Default generation mode emits both metadata
// and fast-path serialization code. WhenWritingNull only affects output: a property whose value is
// null is dropped, so an unset optional field yields no key instead of "key": null, while incoming
// JSON with explicit nulls still deserializes. WriteIndented false writes each message as compact
// JSON with no added whitespace or line breaks.
[JsonSourceGenerationOptions(
    GenerationMode = JsonSourceGenerationMode.Default,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    WriteIndented = false
)]
// JSON-RPC types
[JsonSerializable(typeof(JsonRpc.JsonRpcMessage))]
[JsonSerializable(typeof(JsonRpc.JsonRpcRequest))]
[JsonSerializable(typeof(JsonRpc.JsonRpcResponse))]
[JsonSerializable(typeof(JsonRpc.JsonRpcNotification))]
[JsonSerializable(typeof(JsonRpc.JsonRpcError))]
// MCP Schema types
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
public partial class McpJsonSerializerContext : JsonSerializerContext
{
}
