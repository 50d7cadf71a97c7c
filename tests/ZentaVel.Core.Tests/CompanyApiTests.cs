/*
 * Runs DeviceService, AuthService and HardwareService against the in-memory stub server that
 * StubServerFixture provides. xUnit gives all tests of this class one fixture instance, so devices
 * registered by one test stay for the others. Each test therefore uses its own hardware hash,
 * which keeps the results independent of test order. The expected names, codes and licences are
 * the values that the stub's seed data gives for the ids used here.
 */
using System.IO.Compression;
using System.Net;
using ZentaVel.Core.DTOs;
using ZentaVel.Core.Models;
using ZentaVel.Core.Services;

namespace ZentaVel.Core.Tests;

public class CompanyApiTests : IClassFixture<StubServerFixture>
{
    private readonly StubServerFixture _stub;

    public CompanyApiTests(StubServerFixture stub) => _stub = stub;

    private DeviceService Devices() => new(_stub.Config);

    /// <summary>
    /// Client 2, type 1 and branch 10 are the seed entries that later tests check by name: JAGO,
    /// "Komputer stacjonarny" and "Oddział Warszawa".
    /// </summary>
    private static RegisterDeviceDto Registration(string hash) => new()
    {
        HardwareHash = hash,
        ComputerName = "JAGO-WAR-PC1",
        ClientId = 2,
        DeviceTypeId = 1,
        BranchLocationId = 10,
        StationNumber = 1,
        IpAddress = "10.0.0.5",
        AppVersion = "1.0.0"
    };

    [Fact]
    public async Task LoginGivesATokenTheSessionRouteAcceptsAndRefusesAWrongPassword()
    {
        var session = new UserSessionService();
        var auth = new AuthService(_stub.Config, session);
        // No session has been started yet, so LoginAsync has no token to check and must return
        // false.
        Assert.False(await auth.LoginAsync());

        // With a wrong password the stub answers 401 with its message, and
        // LoginWithCredentialsAsync returns that message in Error instead of throwing.
        var wrong = await auth.LoginWithCredentialsAsync("serwisant", "zle");
        Assert.False(wrong.Success);
        Assert.Equal("Nieprawidłowa nazwa użytkownika lub hasło.", wrong.Error);

        var result = await auth.LoginWithCredentialsAsync("serwisant", "Serwis2026!");
        Assert.True(result.Success);
        Assert.Equal("serwisant", result.UserName);
        // After StartSession, GetAccessTokenAsync returns the stored token, and LoginAsync
        // succeeds because the stub's session route knows that token.
        session.StartSession(result.UserName!, result.Token);
        Assert.Equal(result.Token, await auth.GetAccessTokenAsync());
        Assert.True(await auth.LoginAsync());

        // A token that the stub never issued is missing from its Sessions, so the session route
        // answers 401 and LoginAsync returns false.
        session.StartSession("serwisant", "obcy-token");
        Assert.False(await auth.LoginAsync());
    }

    [Fact]
    public async Task UnknownDeviceIsNullThenRegisteredDeviceComesBackWithClientTypeAndBranch()
    {
        var devices = Devices();
        // An unknown hash gets a 404 from the stub, which GetDeviceStatusAsync turns into null
        // rather than an exception.
        Assert.Null(await devices.GetDeviceStatusAsync("HASH-NEW"));

        var (success, _) = await devices.RegisterDeviceAsync(Registration("HASH-NEW"));
        Assert.True(success);

        var device = await devices.GetDeviceStatusAsync("HASH-NEW");
        Assert.NotNull(device);
        Assert.True(device.IsActive);
        // These nested objects are present only because the stub links client, type and branch by
        // their ids before returning the device.
        Assert.Equal("JAGO", device.Client?.ShortCode);
        Assert.Equal("Komputer stacjonarny", device.DeviceType?.Description);
        Assert.Equal("Oddział Warszawa", device.BranchLocation?.Name);
    }

    [Fact]
    public async Task RegistrationIsRefusedWithTheApisMessage()
    {
        var devices = Devices();
        await devices.RegisterDeviceAsync(Registration("HASH-TWICE"));

        // The second registration with the same hash meets the stub's 409, and the API's error
        // text comes back as the message.
        var (again, message) = await devices.RegisterDeviceAsync(Registration("HASH-TWICE"));
        Assert.False(again);
        Assert.Equal("Urządzenie o tym identyfikatorze jest już zarejestrowane.", message);

        var unknownClient = Registration("HASH-NOCLIENT");
        unknownClient.ClientId = 999;
        // Client 999 is not in the seed data, so the stub answers 400, and the result is the pair
        // (false, message).
        Assert.Equal((false, "Nieznany klient lub typ urządzenia."), await devices.RegisterDeviceAsync(unknownClient));

        var auth = new AuthService(_stub.Config, new UserSessionService());
        // AuthService.RegisterDeviceAsync gives null when the stub refuses (here because
        // HASH-TWICE already exists) and the created device otherwise.
        Assert.Null(await auth.RegisterDeviceAsync(Registration("HASH-TWICE")));
        Assert.Equal("HASH-AUTH", (await auth.RegisterDeviceAsync(Registration("HASH-AUTH")))?.HardwareHash);
    }

    [Fact]
    public async Task UpdateChangesWhatTheStatusReturns()
    {
        var devices = Devices();
        await devices.RegisterDeviceAsync(Registration("HASH-UPDATE"));
        var device = (await devices.GetDeviceStatusAsync("HASH-UPDATE"))!;
        var seen = new DateTime(2026, 12, 18, 8, 30, 0);

        // The stub copies every field of the update, keeps LastSeenAt only when the DTO's value is
        // null, and links the device again after the change.
        Assert.True(await devices.UpdateDeviceAsync(device.Id, new UpdateRegisteredDeviceDto
        {
            ClientId = device.ClientId,
            DeviceTypeId = 3,
            BranchLocationId = 11,
            ComputerName = device.ComputerName,
            StationNumber = 4,
            AppVersion = "1.2.0",
            IpAddress = "10.0.0.77",
            LastSeenAt = seen,
            IsActive = false,
            IsApproved = device.IsApproved
        }));
        // Id 9999 matches no device, so the stub's 404 becomes false.
        Assert.False(await devices.UpdateDeviceAsync(9999, new UpdateRegisteredDeviceDto()));

        var updated = (await devices.GetDeviceStatusAsync("HASH-UPDATE"))!;
        Assert.Equal(("10.0.0.77", "1.2.0", seen, 4, false), (updated.IpAddress, updated.AppVersion, updated.LastSeenAt, updated.StationNumber, updated.IsActive));
        // Type 3 and branch 11 resolve to "Serwer" and "Oddział Kraków", which shows the new ids
        // were linked again.
        Assert.Equal("Serwer", updated.DeviceType?.Description);
        Assert.Equal("Oddział Kraków", updated.BranchLocation?.Name);
    }

    [Fact]
    public async Task ClientsTypesAndAClientsBranches()
    {
        var devices = Devices();

        Assert.Contains((await devices.GetClientsAsync())!, c => c.ShortCode == "COMA");
        Assert.Equal(new[] { "PC", "LAP", "SRV" }, (await devices.GetDeviceTypesAsync())!.Select(t => t.Code));
        // Only the branches of client 2 are returned, in seed order.
        Assert.Equal(new[] { "WAR01", "KRA01" }, (await devices.GetBranchLocationsAsync(2))!.Select(b => b.BranchCode));
    }

    [Fact]
    public async Task MirorexLicenceNumberAndFileOfABranch()
    {
        var devices = Devices();
        Assert.Equal("MX-WAR-2026-0042", await devices.GetMirorexLicenseAsync(10));
        // Branch 20 has no Mirorex licence, so the stub's 404 gives null.
        Assert.Null(await devices.GetMirorexLicenseAsync(20));

        // The route LicencjeView downloads from.
        using var http = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Get, $"{_stub.BaseUrl}/api/licenses/download/mirorex/10");
        request.Headers.Add("X-Api-Key", _stub.Config.Api.ApiKey);
        using var response = await http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        // The file name is trimmed of quotes because the Content-Disposition header may quote it.
        Assert.EndsWith(".zip", response.Content.Headers.ContentDisposition?.FileName?.Trim('"'));
        // The archive is expected to hold one entry, whose text is the licence number itself.
        using var zip = new ZipArchive(await response.Content.ReadAsStreamAsync());
        using var reader = new StreamReader(zip.Entries.Single().Open());
        Assert.Equal("MX-WAR-2026-0042", reader.ReadToEnd());
    }

    [Fact]
    public async Task WrongApiKeyIsRefusedAndUnreachableApiThrows()
    {
        var config = StubServerFixture.ShippedConfig();
        config.Api.BaseUrl = _stub.BaseUrl;
        config.Api.ApiKey = "zly-klucz";
        // The API-key middleware answers 401, which surfaces as an HttpRequestException that
        // carries the status code.
        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => new DeviceService(config).GetDeviceStatusAsync("HASH"));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        // For the same 401, login reports failure in its result instead of throwing.
        Assert.False((await new AuthService(config, new UserSessionService()).LoginWithCredentialsAsync("serwisant", "Serwis2026!")).Success);

        // The test expects no listener on loopback port 1, so each call fails to connect. Unlike
        // the 401 case above, login also throws here.
        config.Api.BaseUrl = "http://127.0.0.1:1";
        await Assert.ThrowsAsync<HttpRequestException>(() => new DeviceService(config).GetDeviceStatusAsync("HASH"));
        await Assert.ThrowsAsync<HttpRequestException>(() => new AuthService(config, new UserSessionService()).LoginWithCredentialsAsync("a", "b"));
    }

    [Fact]
    public void HardwareIdIsStableAcrossInstances()
    {
        var id = new HardwareService().GetHardwareId();
        // The id is expected to be 64 characters long and the same from two separate instances.
        Assert.Equal(64, id.Length);
        Assert.Equal(id, new HardwareService().GetHardwareId());
    }
}
