using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using ZentaVel.Core.Models;

namespace ZentaVel.Core.Tests;

/// <summary>
/// The stand-in of stubs/ (company API and ESET account service) on a free loopback port, and the
/// shipped AppConfig.json pointed at it.
/// </summary>
public sealed class StubServerFixture : IAsyncLifetime
{
    private WebApplication _app = null!;
    public string BaseUrl { get; private set; } = string.Empty;
    public AppConfig Config { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        _app = StubApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
        await _app.StartAsync();
        BaseUrl = _app.Urls.First();
        Config = ShippedConfig();
        Config.Api.BaseUrl = BaseUrl;
        Config.Auth.TokenUrl = Config.Auth.TokenUrl.Replace("http://localhost:5080", BaseUrl);
        Config.Auth.InstallersUrl = Config.Auth.InstallersUrl.Replace("http://localhost:5080", BaseUrl);
    }

    public static AppConfig ShippedConfig() => new ConfigurationBuilder()
        .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "AppConfig.json"), optional: false)
        .Build()
        .Get<AppConfig>(o => o.ErrorOnUnknownConfiguration = true)!;

    public async Task DisposeAsync() => await _app.DisposeAsync();
}
