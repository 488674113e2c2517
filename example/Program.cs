// A host application's part: set up the logger, the stores and each service's settings, then call
// each service once against the API (the stand-in) and print what comes back.
//   dotnet run --project example -- http://127.0.0.1:5080 local-dev-key
using System.Text.Json;
using drarenix.Tools;
using drarenix.Tools.Consumables;
using drarenix.Tools.Licensing;
using drarenix.Tools.Storage;
using drarenix.Tools.Sync;
using McpToolkit;
using McpToolkit.JsonRpc;

// Both positional arguments are required. With fewer, usage is printed and the program exits with
// code 1 before any service is configured.
if (args.Length < 2)
{
    Console.WriteLine("usage: Example <base-url> <api-key>");
    return 1;
}
// The app id is fixed at 1 and handed to every service below.
var (baseUrl, apiKey, appId) = (args[0], args[1], 1);

var logPath = Path.Combine(AppContext.BaseDirectory, "example.log");
Logger.Setup("Example", logPath);
// Stores are assigned before any service call. InstallTokenProvider reads Store when a token run
// starts, so setting it later would skip that run's load and save.
InstallTokenProvider.Store = new InstallTokenStore();
LicenseService.Store = new LicenseStore();
ConsumableService.Store = new ConsumableStore();
StorageService.CredentialStore = new StorageCredentialStore();
DeviceSyncService.KeyStore = new SyncKeyStore();

(AppControlCenterService.BaseUrl, AppControlCenterService.ApiKey, AppControlCenterService.AppId) = (baseUrl, apiKey, appId);
(LicenseService.BaseUrl, LicenseService.ApiKey, LicenseService.AppId) = (baseUrl, apiKey, appId);
(ConsumableService.BaseUrl, ConsumableService.ApiKey, ConsumableService.AppId) = (baseUrl, apiKey, appId);
(StorageService.BaseUrl, StorageService.ApiKey, StorageService.AppId) = (baseUrl, apiKey, appId);
(DeviceSyncService.BaseUrl, DeviceSyncService.ApiKey, DeviceSyncService.AppId) = (baseUrl, apiKey, appId);
// The event name and a fixed version are set before the update check and event tracking that
// follow.
AppControlCenterService.EventAppName = "Example";
AppControlCenterService.VersionOverride = "1.0.0";

var update = await AppControlCenterService.CheckForUpdatesAsync();
Console.WriteLine(update is null
    ? "Update check: up to date (or unreachable)"
    : $"Update check: {update.LatestVersion.Version} is out, {update.NewVersions.Length} newer version(s): {string.Join(", ", update.NewVersions.Select(v => v.Version))}");

foreach (var item in await AppControlCenterService.GetNotificationsAsync())
    Console.WriteLine($"Notification {item.Date}: {item.Text}");
var motd = await AppControlCenterService.GetMotdAsync();
Console.WriteLine($"MOTD: {motd?.Text ?? "(none)"} {motd?.Url}");

Console.WriteLine($"Event sent: {await AppControlCenterService.TrackEventAsync("example-run")}");

Console.WriteLine($"Licence check: {await LicenseService.EnsureValidAsync(forceOnline: true)}");

var leaderboard = new LeaderboardClient(baseUrl, apiKey);
var submitted = await leaderboard.SubmitScoreAsync("example-level", "example-player", "Example Player", 1234);
Console.WriteLine($"Score submitted: rank {submitted.Rank}, best {submitted.BestScore}");
foreach (var entry in (await leaderboard.GetLeaderboardAsync("example-level", limit: 5)).Entries)
    Console.WriteLine($"  #{entry.Rank} {entry.DisplayName}: {entry.Score}");

// A fresh owner id on each run keeps registration from meeting an owner created by an earlier run.
var owner = $"owner-{Guid.NewGuid():N}@example.test";
Console.WriteLine($"Storage registration of {owner}: {await StorageService.RegisterAsync(owner, "correct horse battery staple")}");

// A fresh group key on each run. After the check, the group secret stored under it is deleted from
// the key store, so runs leave no entries behind.
var groupKey = $"example-group-{Guid.NewGuid():N}";
Console.WriteLine($"Solo sync group created: {await DeviceSyncService.CreateSoloGroupAsync(groupKey, "Example device")}, in group: {await DeviceSyncService.IsInGroupAsync(groupKey)}");
await DeviceSyncService.KeyStore.DeleteGroupSecretAsync(groupKey);

var toolCall = new JsonRpcRequest
{
    Id = 2,
    Method = "tools/call",
    Params = new CallToolRequestParams { Name = "echo", Arguments = new Dictionary<string, object> { ["text"] = "hello" } },
};
// This is a round trip through the source-generated context. After reading back, Params is a
// JsonElement, which the cast requires, so it is deserialized a second time into
// CallToolRequestParams to reach the tool name.
var mcpJson = JsonSerializer.Serialize(toolCall, McpJsonSerializerContext.Default.JsonRpcRequest);
var readBack = JsonSerializer.Deserialize(mcpJson, McpJsonSerializerContext.Default.JsonRpcRequest)!;
var readParams = ((JsonElement)readBack.Params!).Deserialize(McpJsonSerializerContext.Default.CallToolRequestParams)!;
Console.WriteLine($"MCP message: {mcpJson} (read back: {readBack.Method} {readParams.Name})");

ToastNotificationService.Post("Example", "All calls done.", ToastSeverity.Success);
// Reads back through Current the toast just posted, with the Id and severity the service assigned.
foreach (var toast in ToastNotificationService.Current)
    Console.WriteLine($"Toast #{toast.Id} [{toast.Severity}] {toast.Title}: {toast.Message}");

// The final message is logged before Quit. The log path is printed afterwards, and 0 signals that
// every call ran.
Logger.Log("Example finished.");
Logger.Quit();
Console.WriteLine($"Log file: {logPath}");
return 0;
