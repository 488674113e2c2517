using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// A result that indicates success but carries no data.
/// </summary>
public class EmptyResult : Result
{
}
