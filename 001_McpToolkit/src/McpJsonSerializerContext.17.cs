using McpToolkit.JsonRpc;

namespace McpToolkit;

public partial class McpJsonSerializerContext;
