/*
 * Tests EsetService against the stub's ESET routes: sign-in, installer listing, filtering by
 * client short code and branch, and the download URL. A wrong password is expected to end in an
 * exception rather than an empty list.
 */
using ZentaVel.Core.Services;

namespace ZentaVel.Core.Tests;

public class EsetServiceTests : IClassFixture<StubServerFixture>
{
    private readonly StubServerFixture _stub;

    public EsetServiceTests(StubServerFixture stub) => _stub = stub;

    [Fact]
    public async Task InstallersOfAClientByShortCodeNarrowedByBranch()
    {
        var eset = new EsetService(_stub.Config);

        var all = await eset.GetInstallersForClientAsync("JAGO");
        // All installers of JAGO come back, in the stub's seed order.
        Assert.Equal(new[] { "JAGO WAR01 ESET Endpoint Security", "JAGO KRA01 ESET Endpoint Security" }, all.Select(i => i.InstallerName));
        // DisplayName appends the licence code of the installer's first activated product.
        Assert.Equal("JAGO WAR01 ESET Endpoint Security (Licencja: JAGO-WAR-7781)", all[0].DisplayName);

        // The lower-case "jago" still matches, and the third argument narrows the result to the
        // KRA01 installer.
        var branch = Assert.Single(await eset.GetInstallersForClientAsync("jago", null, "KRA01"));
        Assert.Equal("JAGO-KRA-7782", branch.ActivatedProducts.Single().SubscriptionSupportCode);

        // The downloadUrl serves the installer's bytes.
        using var http = new HttpClient();
        // The stub builds downloadUrl from the request's own scheme and host, and it puts the
        // installer id into the served bytes.
        Assert.Contains(branch.Id, await http.GetStringAsync(branch.DownloadUrl));

        // With the second argument set, the short code XXXX still yields exactly one installer.
        Assert.Single(await eset.GetInstallersForClientAsync("XXXX", "ZLKL GDA"));
        // An unknown short code gives an empty list, not an error.
        Assert.Empty(await eset.GetInstallersForClientAsync("NIEZNANY"));
    }

    [Fact]
    public async Task WrongPasswordFails()
    {
        var config = StubServerFixture.ShippedConfig();
        config.Auth.TokenUrl = _stub.Config.Auth.TokenUrl;
        config.Auth.InstallersUrl = _stub.Config.Auth.InstallersUrl;
        config.Auth.Pass = "zle-haslo";

        // The stub's token route answers 401 to the wrong password, and the service throws instead
        // of returning installers.
        await Assert.ThrowsAsync<HttpRequestException>(() => new EsetService(config).GetInstallersForClientAsync("JAGO"));
    }
}
