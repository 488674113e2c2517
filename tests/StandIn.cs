using ControlCenterStub;
using drarenix.Tools;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace drarenix.Tests;

/// <summary>The API stand-in, started in-process on a free loopback port.</summary>
public sealed class StandIn : IAsyncDisposable
{
    private readonly WebApplication _app;

    private StandIn(WebApplication app)
    {
        _app = app;
        Center = app.Services.GetRequiredService<ControlCenter>();
        Url = app.Urls.First();
    }

    public ControlCenter Center { get; }
    public string Url { get; }
    public string ApiKey => Center.ApiKey;

    public static async Task<StandIn> StartAsync(string? contentFile = null)
    {
        var app = ControlCenter.Create("http://127.0.0.1:0", contentFile: contentFile);
        await app.StartAsync();
        return new StandIn(app);
    }

    /// <summary>
    /// Points AppControlCenterService (whose settings InstallTokenProvider uses) at this stand-in,
    /// with a fresh install token to come from it.
    /// </summary>
    public void UseForControlCenter(int appId = 1)
    {
        AppControlCenterService.BaseUrl = Url;
        AppControlCenterService.ApiKey = ApiKey;
        AppControlCenterService.AppId = appId;
        InstallTokenProvider.ResetForTests();
    }

    /// <summary>The code of the newest mail sent to <paramref name="to"/>.</summary>
    public string LastCode(string to) => Center.Outbox.Last(m => m.To == to).Code;

    /// <summary>Waits until <paramref name="condition"/> holds, for fire-and-forget sends.</summary>
    public static async Task WaitUntil(Func<bool> condition, int seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition() && DateTime.UtcNow < end)
            await Task.Delay(50);
        Assert.True(condition(), "condition not reached in time");
    }

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();
}
