using System.Text.Json;
using System.Text.Json.Serialization;
using McpToolkit.JsonRpc;

namespace McpToolkit;

/// <summary>
/// JSON serialization context for MCP and JSON-RPC types.
/// </summary>
/// <remarks>
/// This context uses source generation for AOT-safe JSON serialization.
/// All MCP protocol types are registered here to enable reflection-free serialization.
/// </remarks>
[System.Text.Json.Serialization.JsonSourceGenerationOptions(
    GenerationMode = JsonSourceGenerationMode.Default,
    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
    WriteIndented = false)]
// JSON-RPC types
[System.Text.Json.Serialization.JsonSerializable(typeof(JsonRpcMessage))]
[System.Text.Json.Serialization.JsonSerializable(typeof(JsonRpcRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(JsonRpcResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(JsonRpcNotification))]
[System.Text.Json.Serialization.JsonSerializable(typeof(JsonRpcError))]
// MCP types
[System.Text.Json.Serialization.JsonSerializable(typeof(Annotations))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ToolAnnotations))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CancelledNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ClientCapabilities))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ClientCapabilitiesRoots))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CompleteRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CompleteResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CompleteArgument))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Reference))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Completion))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Content))]
[System.Text.Json.Serialization.JsonSerializable(typeof(EmptyResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(InitializeRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(InitializeResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(InitializedNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Implementation))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SetLevelRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LoggingMessageNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PaginatedRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PaginatedResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ProgressNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ProgressToken))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Prompt))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PromptArgument))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PromptMessage))]
[System.Text.Json.Serialization.JsonSerializable(typeof(GetPromptRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(GetPromptResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListPromptsRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListPromptsResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PromptListChangedNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RequestParamsMetadata))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ResourceContents))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Resource))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ReadResourceRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ReadResourceResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListResourcesRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListResourcesResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ResourceUpdatedNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ResourceTemplate))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListResourceTemplatesRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListResourceTemplatesResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Root))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListRootsRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListRootsResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RootsListChangedNotificationParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CreateMessageRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CreateMessageResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SamplingMessage))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ModelPreferences))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ModelHint))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ServerCapabilities))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ServerPromptsCapabilities))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ServerResourcesCapabilities))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ServerToolsCapabilities))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Tool))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CallToolRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CallToolResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListToolsRequestParams))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ListToolsResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ToolListChangedNotificationParams))]
public partial class McpJsonSerializerContext : JsonSerializerContext;
