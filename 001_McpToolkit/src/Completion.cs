using System.Text.Json.Serialization;

namespace McpToolkit;

/// <summary>
/// Parameters for a completion request for a prompt argument or resource URI.
/// </summary>
public class CompleteRequestParams : RequestParams
{
    /// <summary>
    /// The argument's information.
    /// </summary>
    public required CompleteArgument Argument { get; set; }

    /// <summary>
    /// The reference to a prompt or resource.
    /// </summary>
    public required Reference Ref { get; set; }
}

/// <summary>
/// Result for a completion request.
/// </summary>
public class CompleteResult : Result
{
    /// <summary>
    /// The completion information.
    /// </summary>
    public required Completion Completion { get; set; }
}

/// <summary>
/// Argument information for completion requests.
/// </summary>
public class CompleteArgument
{
    /// <summary>
    /// The name of the argument.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// The value of the argument to use for completion matching.
    /// </summary>
    public required string Value { get; set; }
}

/// <summary>
/// Reference type for completion requests.
/// </summary>
public class Reference
{
    /// <summary>
    /// The reference type: "ref/prompt" or "ref/resource".
    /// </summary>
    [JsonPropertyName("type")]
    public required string Type { get; init; }

    /// <summary>
    /// The URI or URI template of the resource, for a resource reference.
    /// </summary>
    [JsonPropertyName("uri")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Uri { get; init; }

    /// <summary>
    /// The name of the prompt or prompt template, for a prompt reference.
    /// </summary>
    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Name { get; init; }
}

/// <summary>
/// Completion response structure.
/// </summary>
public class Completion
{
    /// <summary>
    /// An array of completion values. Must not exceed 100 items.
    /// </summary>
    public required string[] Values { get; set; }

    /// <summary>
    /// The total number of completion options available.
    /// </summary>
    public int? Total { get; set; }

    /// <summary>
    /// Indicates whether there are additional completion options.
    /// </summary>
    public bool? HasMore { get; set; }
}
