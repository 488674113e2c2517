using System.Buffers.Text;

namespace drarenix.Tools.Sync;

/// <summary>
/// What the joiner takes from a pairing QR: the initiating device's app and relay, and the session
/// to join. The initiator's public key it reads from the relay's join reply.
/// </summary>
public sealed record SyncPairingPayload(int AppId, string BaseUrl, string SessionToken);

/// <summary>
/// The text of a pairing QR: <c>drarenix-sync://pair?app=..&amp;url=..&amp;session=..&amp;pk=..</c>, query
/// values escaped, the public key (SubjectPublicKeyInfo) in base64url.
/// </summary>
public static class SyncPairingUri
{
    private const string Scheme = "drarenix-sync";
    private const string Host = "pair";

    public static string Encode(int appId, string baseUrl, string sessionToken, byte[] publicKey) =>
        $"{Scheme}://{Host}?app={appId}&url={Uri.EscapeDataString(baseUrl)}" +
        $"&session={Uri.EscapeDataString(sessionToken)}&pk={Base64Url.EncodeToString(publicKey)}";

    /// <summary>False for anything that is not a complete pairing URI of this scheme.</summary>
    public static bool TryParse(string? text, out SyncPairingPayload? payload)
    {
        payload = null;
        if (string.IsNullOrWhiteSpace(text)
            || !Uri.TryCreate(text.Trim(), UriKind.Absolute, out var uri)
            || uri.Scheme != Scheme || uri.Host != Host)
            return false;

        var query = new Dictionary<string, string>();
        foreach (var part in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var eq = part.IndexOf('=');
            if (eq > 0)
                query[part[..eq]] = Uri.UnescapeDataString(part[(eq + 1)..]);
        }

        if (!query.TryGetValue("app", out var app) || !int.TryParse(app, out var appId) || appId <= 0
            || !query.TryGetValue("url", out var baseUrl)
            || !Uri.TryCreate(baseUrl, UriKind.Absolute, out var baseUri) || (baseUri.Scheme != "http" && baseUri.Scheme != "https")
            || !query.TryGetValue("session", out var session) || session.Length == 0
            || !query.TryGetValue("pk", out var pk) || pk.Length == 0 || !Base64Url.IsValid(pk))
            return false;

        payload = new SyncPairingPayload(appId, baseUrl, session);
        return true;
    }
}
