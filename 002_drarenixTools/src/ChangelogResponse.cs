using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace drarenix.Tools;

/// <summary>
/// Changelog of one app: the versions newer than the one asked about, newest first.
/// </summary>
public sealed class ChangelogItem
{
    [JsonPropertyName("versions")]
    public VersionInfo[] Versions { get; set; } = Array.Empty<VersionInfo>();
}

/// <summary>
/// One released version and its changes.
/// </summary>
public sealed class VersionInfo
{
    [JsonPropertyName("version")]
    public string Version { get; set; } = "";

    [JsonPropertyName("changes")]
    public string[] Changes { get; set; } = Array.Empty<string>();
}
