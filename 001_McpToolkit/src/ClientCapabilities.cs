using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Capabilities a client may support.
/// </summary>
public class ClientCapabilities
{
    /// <summary>
    /// Experimental, non-standard capabilities that the client supports.
    /// </summary>
    public IDictionary<string, object>? Experimental { get; set; }

    /// <summary>
    /// Present if the client supports listing roots.
    /// </summary>
    public ClientCapabilitiesRoots? Roots { get; set; }

    /// <summary>
    /// Present if the client supports sampling from an LLM.
    /// </summary>
    public object? Sampling { get; set; }
}

/// <summary>
/// Roots-specific client capabilities.
/// </summary>
public class ClientCapabilitiesRoots
{
    /// <summary>
    /// Whether the client supports notifications for changes to the roots list.
    /// </summary>
    public bool? ListChanged { get; set; }
}
