// Runs the stand-in for the App Control Center API:
//   dotnet run --project stubs/ControlCenter -- http://127.0.0.1:5080 [api-key]
using ControlCenterStub;

var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
var apiKey = args.Length > 1 ? args[1] : ControlCenter.DefaultApiKey;
var app = ControlCenter.Create(url, apiKey);
Console.WriteLine($"Control Center stand-in on {url}, API key '{apiKey}'");
app.Run();
