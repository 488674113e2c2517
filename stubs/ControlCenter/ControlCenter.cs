// Stand-in for the App Control Center HTTP API that part 002 calls under
// {BaseUrl}/wp-json/appcontrolcenter/v1, and for the Application Insights ingestion endpoint.
// State is kept in memory; changelogs, notifications and the MOTD come from a content file.
// Mails (verification codes) are printed to the console and kept in Outbox.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;

namespace ControlCenterStub;

/// <summary>A mail the stand-in sent instead of a real one.</summary>
public sealed record Mail(string To, string Subject, string Code);

/// <summary>A statistics or telemetry post as the stand-in received it.</summary>
public sealed record RecordedPost(string Path, string? InstallToken, JsonElement Body);

public sealed partial class ControlCenter
{
    public const string DefaultApiKey = "local-dev-key";
    private const string Prefix = "/wp-json/appcontrolcenter/v1";

    private readonly object _lock = new();
    private readonly HashSet<string> _installTokens = [];
    private readonly Dictionary<string, int> _statistics = [];
    private readonly JsonElement _content;
    private readonly List<Mail> _outbox = [];
    private readonly List<RecordedPost> _posts = [];
    private readonly List<string> _ingested = [];

    private ControlCenter(string apiKey, string contentFile)
    {
        ApiKey = apiKey;
        _content = JsonDocument.Parse(File.ReadAllText(contentFile)).RootElement.Clone();
    }

    public string ApiKey { get; }

    public IReadOnlyList<Mail> Outbox { get { lock (_lock) return [.. _outbox]; } }
    public IReadOnlyList<RecordedPost> Posts { get { lock (_lock) return [.. _posts]; } }
    public int InstallTokensIssued { get { lock (_lock) return _installTokens.Count; } }

    /// <summary>Application Insights items received at the ingestion endpoint, one JSON line each.</summary>
    public IReadOnlyList<string> Ingested { get { lock (_lock) return [.. _ingested]; } }

    /// <summary>
    /// Builds the stand-in on <paramref name="url"/> (port 0 picks a free one; read app.Urls after
    /// StartAsync). The instance holding its state is registered as a service:
    /// app.Services.GetRequiredService&lt;ControlCenter&gt;().
    /// </summary>
    public static WebApplication Create(string url, string apiKey = DefaultApiKey, string? contentFile = null)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var center = new ControlCenter(apiKey, contentFile ?? Path.Combine(AppContext.BaseDirectory, "content.json"));
        builder.Services.AddSingleton(center);

        var app = builder.Build();
        app.Use(center.CheckKeysAsync);
        // The 2.x SDK posts to v2/track; v2.1/track is the ingestion service's newer path.
        app.MapPost("/v2/track", center.IngestAsync);
        app.MapPost("/v2.1/track", center.IngestAsync);
        var api = app.MapGroup(Prefix);
        center.MapBasics(api);
        center.MapLicensing(api);
        center.MapConsumables(api);
        center.MapLeaderboard(api);
        center.MapStorage(api);
        center.MapSync(api);
        return app;
    }

    partial void MapLicensing(RouteGroupBuilder api);
    partial void MapConsumables(RouteGroupBuilder api);
    partial void MapLeaderboard(RouteGroupBuilder api);
    partial void MapStorage(RouteGroupBuilder api);
    partial void MapSync(RouteGroupBuilder api);

    /// <summary>The API key on every API call.</summary>
    private async Task CheckKeysAsync(HttpContext context, RequestDelegate next)
    {
        if (context.Request.Path.StartsWithSegments(Prefix) && context.Request.Headers["X-ACC-Key"] != ApiKey)
        {
            await Error(401, "invalid_api_key").ExecuteAsync(context);
            return;
        }
        await next(context);
    }

    private void MapBasics(RouteGroupBuilder api)
    {
        api.MapPost("/install-token", () =>
        {
            var token = NewToken();
            lock (_lock) _installTokens.Add(token);
            return Results.Json(new { install_token = token });
        });

        api.MapGet("/changelogs/{appId:int}", (int appId, string? version) =>
        {
            var after = version is null ? null : NumericVersion(version);
            var newer = App(appId) is { } app
                ? app.GetProperty("changelogs").EnumerateArray()
                    .Select(v => new { version = v.GetProperty("version").GetString()!, changes = v.GetProperty("changes") })
                    .Where(v => after is null || NumericVersion(v.version) > after)
                    .OrderByDescending(v => NumericVersion(v.version))
                    .ToArray()
                : [];
            return Results.Json(new { versions = newer });
        });

        api.MapGet("/notifications/{appId:int}", (int appId) =>
            App(appId) is { } app
                ? Results.Json(new
                {
                    app = new { id = appId, name = app.GetProperty("name").GetString() },
                    notifications = app.GetProperty("notifications")
                })
                : Error(404, "app_not_found"));

        api.MapGet("/motd", () =>
            _content.TryGetProperty("motd", out var motd) && motd.ValueKind == JsonValueKind.Object
                ? Results.Json(motd)
                : Error(404, "no_motd"));

        api.MapPost("/statistics/event", (HttpContext context, JsonElement body) =>
        {
            Record(context, body);
            var name = Str(body, "event");
            var key = Str(body, "app") + "/" + name;
            int count;
            lock (_lock) count = _statistics[key] = _statistics.GetValueOrDefault(key) + 1;
            return Results.Json(new { statistics = new Dictionary<string, int> { [name] = count } });
        });

        api.MapPost("/telemetry/event", (HttpContext context, JsonElement body) => Record(context, body));
        api.MapPost("/telemetry/exception", (HttpContext context, JsonElement body) => Record(context, body));
    }

    private IResult Record(HttpContext context, JsonElement body)
    {
        var token = context.Request.Headers["X-ACC-Install-Token"].ToString();
        lock (_lock) _posts.Add(new RecordedPost(context.Request.Path, token.Length == 0 ? null : token, body.Clone()));
        return Results.Json(new { success = true });
    }

    /// <summary>Application Insights ingestion: newline-delimited JSON, gzip-compressed or plain.</summary>
    private async Task<IResult> IngestAsync(HttpRequest request)
    {
        Stream body = request.Body;
        if (request.Headers.ContentEncoding.ToString().Contains("gzip", StringComparison.OrdinalIgnoreCase))
            body = new GZipStream(body, CompressionMode.Decompress);
        var lines = (await new StreamReader(body).ReadToEndAsync())
            .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        lock (_lock) _ingested.AddRange(lines);
        return Results.Json(new { itemsReceived = lines.Length, itemsAccepted = lines.Length, errors = Array.Empty<object>() });
    }

    /// <summary>A version by its numeric part: "1.0.0-beta+1" compares as 1.0.0.</summary>
    private static Version NumericVersion(string version) => Version.Parse(version.Split('-', '+')[0]);

    private JsonElement? App(int appId) =>
        _content.GetProperty("apps").EnumerateArray()
            .Where(a => a.GetProperty("id").GetInt32() == appId)
            .Select(a => (JsonElement?)a).FirstOrDefault();

    /// <summary>"Sends" a mail with a fresh 6-digit code: printed to the console and kept in Outbox.</summary>
    internal string SendCode(string to, string subject)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        lock (_lock) _outbox.Add(new Mail(to, subject, code));
        Console.WriteLine($"[mail] to {to}: {subject}: {code}");
        return code;
    }

    internal static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    /// <summary>The token of an <c>Authorization: Bearer</c> header, or null.</summary>
    internal static string? Bearer(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.Ordinal) ? header["Bearer ".Length..] : null;
    }

    internal static IResult Error(int status, string code) => Results.Json(new { error = code }, statusCode: status);

    internal static string Str(JsonElement body, string name) =>
        body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString()! : "";
}
