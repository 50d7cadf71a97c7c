/*
 * STAND-IN, not the real servers: a small in-memory replacement of the company API and of the
 * ESET account service for tests and manual runs on this machine. Data comes from seed.json
 * beside it and lives in memory until the process ends. Routes are those of shared/DESIGN.md.
 *
 *   dotnet run --project stubs -- --urls http://127.0.0.1:5080
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using ZentaVel.Core.DTOs;
using ZentaVel.Core.Models;

// Builds a small web app that loads the seed file into one Store object and serves every route
// from it. The X-Api-Key middleware guards each route under /api, while the /eset routes check the
// ESET credentials or the tokens that the token route issued. Registrations, sessions and ESET
// tokens live only in that Store, and every change to it is made under a lock on the Store object.
StubApp.Create(args).Run();

public static class StubApp
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var seedPath = builder.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(seedPath), JsonSerializerOptions.Web)!;
        var app = builder.Build();

        // Every company API route wants the configured key.
        app.Use(async (context, next) =>
        {
            if (context.Request.Path.StartsWithSegments("/api") && context.Request.Headers["X-Api-Key"] != store.ApiKey)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsJsonAsync(new { error = "Nieprawidłowy klucz API." });
                return;
            }
            await next();
        });

        app.MapPost("/api/auth/login", (LoginRequest login) =>
        {
            lock (store)
            {
                if (!store.Users.Any(u => u.UserName == login.Username && u.Password == login.Password))
                    return Results.Json(new { error = "Nieprawidłowa nazwa użytkownika lub hasło." }, statusCode: 401);
                var token = Guid.NewGuid().ToString("N");
                store.Sessions[token] = login.Username;
                return Results.Ok(new { token, userName = login.Username });
            }
        });

        app.MapGet("/api/auth/session", (HttpRequest request) =>
        {
            var token = request.Headers.Authorization.ToString().Replace("Bearer ", "");
            lock (store)
            {
                return store.Sessions.TryGetValue(token, out var userName) ? Results.Ok(new { userName }) : Results.Unauthorized();
            }
        });

        app.MapGet("/api/devices/{hardwareHash}", (string hardwareHash) =>
        {
            lock (store)
            {
                var device = store.Devices.FirstOrDefault(d => d.HardwareHash == hardwareHash);
                return device == null ? Results.NotFound() : Results.Ok(device);
            }
        });

        app.MapPost("/api/devices/register", (RegisterDeviceDto dto) =>
        {
            lock (store)
            {
                if (store.Devices.Any(d => d.HardwareHash == dto.HardwareHash))
                    return Results.Json(new { error = "Urządzenie o tym identyfikatorze jest już zarejestrowane." }, statusCode: 409);
                if (store.Clients.All(c => c.Id != dto.ClientId) || store.DeviceTypes.All(t => t.Id != dto.DeviceTypeId))
                    return Results.BadRequest(new { error = "Nieznany klient lub typ urządzenia." });

                var device = new RegisteredDevice
                {
                    Id = store.Devices.Count + 1,
                    HardwareHash = dto.HardwareHash,
                    ClientId = dto.ClientId,
                    DeviceTypeId = dto.DeviceTypeId,
                    BranchLocationId = dto.BranchLocationId,
                    StationNumber = dto.StationNumber,
                    LocationDescription = dto.LocationDescription,
                    ComputerName = dto.ComputerName,
                    IpAddress = dto.IpAddress,
                    AppVersion = dto.AppVersion,
                    IsActive = dto.IsActive,
                    IsApproved = dto.IsApproved,
                    Metadata = dto.Metadata
                };
                store.Devices.Add(store.Link(device));
                return Results.Ok(device);
            }
        });

        app.MapPut("/api/devices/{id:int}", (int id, UpdateRegisteredDeviceDto dto) =>
        {
            lock (store)
            {
                var device = store.Devices.FirstOrDefault(d => d.Id == id);
                if (device == null) return Results.NotFound();
                device.ComputerName = dto.ComputerName;
                device.ClientId = dto.ClientId;
                device.DeviceTypeId = dto.DeviceTypeId;
                device.BranchLocationId = dto.BranchLocationId;
                device.StationNumber = dto.StationNumber;
                device.LocationDescription = dto.LocationDescription;
                device.IpAddress = dto.IpAddress;
                device.AppVersion = dto.AppVersion;
                device.Metadata = dto.Metadata;
                device.LastSeenAt = dto.LastSeenAt ?? device.LastSeenAt;
                device.IsActive = dto.IsActive;
                device.IsApproved = dto.IsApproved;
                store.Link(device);
                return Results.NoContent();
            }
        });

        app.MapGet("/api/clients", () => store.Clients);
        app.MapGet("/api/devicetypes", () => store.DeviceTypes);
        app.MapGet("/api/clients/{clientId:int}/branches", (int clientId) => store.BranchLocations.Where(b => b.ClientId == clientId));

        app.MapGet("/api/licenses/mirorex/{branchLocationId:int}", (int branchLocationId) =>
        {
            var licence = store.MirorexLicence(branchLocationId);
            return licence == null ? Results.NotFound() : Results.Ok(new { mirorexLic = licence });
        });

        app.MapGet("/api/licenses/download/mirorex/{branchLocationId:int}", (int branchLocationId) =>
        {
            var licence = store.MirorexLicence(branchLocationId);
            if (licence == null) return Results.NotFound(new { error = "Oddział nie ma licencji Mirorex." });

            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, leaveOpen: true))
            using (var writer = new StreamWriter(archive.CreateEntry("licencja.lic").Open(), Encoding.UTF8))
            {
                writer.Write(licence);
            }
            return Results.File(zip.ToArray(), "application/zip", $"licencja_mirorex_{branchLocationId}.zip");
        });

        // ESET account service: password sign-in, installer list for a token it issued, and each
        // installer's bytes under its downloadUrl.
        app.MapPost("/eset/oauth/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "password" || form["username"] != store.Eset.User || form["password"] != store.Eset.Password)
                return Results.Json(new { error = "invalid_grant" }, statusCode: 401);
            var token = Guid.NewGuid().ToString("N");
            lock (store) store.EsetTokens.Add(token);
            return Results.Ok(new EsetAuthResponse { AccessToken = token });
        });

        app.MapGet("/eset/installers", (HttpRequest request) =>
        {
            var token = request.Headers.Authorization.ToString().Replace("Bearer ", "");
            lock (store)
            {
                if (!store.EsetTokens.Contains(token)) return Results.Unauthorized();
            }
            var installers = store.Eset.Installers.Select(i => new EsetInstaller
            {
                Id = i.Uuid,
                InstallerName = i.DisplayName,
                ActivatedProducts = i.ActivatedProducts,
                DownloadUrl = $"{request.Scheme}://{request.Host}/eset/download/{i.Uuid}/{i.FileName}"
            }).ToList();
            return Results.Ok(new EsetInstallerResponse { Installers = installers });
        });

        app.MapGet("/eset/download/{uuid}/{fileName}", (string uuid, string fileName) =>
        {
            var installer = store.Eset.Installers.FirstOrDefault(i => i.Uuid == uuid && i.FileName == fileName);
            return installer == null
                ? Results.NotFound()
                : Results.File(Encoding.UTF8.GetBytes($"ESET installer {installer.Uuid}: {installer.DisplayName}"), "application/octet-stream", installer.FileName);
        });

        return app;
    }
}

public record StubInstaller(string Uuid, string DisplayName, string FileName, List<EsetActivatedProduct> ActivatedProducts);

public class EsetAccount
{
    public string User { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public List<StubInstaller> Installers { get; set; } = new();
}

public record LoginRequest(string Username, string Password);

public record StubUser(string UserName, string Password);

public class Store
{
    public string ApiKey { get; set; } = string.Empty;
    public List<StubUser> Users { get; set; } = new();
    public List<Client> Clients { get; set; } = new();
    public List<BranchLocation> BranchLocations { get; set; } = new();
    public List<DeviceType> DeviceTypes { get; set; } = new();
    public List<BranchLicense> BranchLicenses { get; set; } = new();
    public List<RegisteredDevice> Devices { get; } = new();
    public Dictionary<string, string> Sessions { get; } = new();
    public EsetAccount Eset { get; set; } = new();
    public HashSet<string> EsetTokens { get; } = new();

    public string? MirorexLicence(int branchLocationId) =>
        BranchLicenses.FirstOrDefault(l => l.BranchLocationId == branchLocationId && !string.IsNullOrEmpty(l.MirorexLic))?.MirorexLic;

    /// <summary>Fills the device's client, type and branch from its ids, as the API returns them.</summary>
    public RegisteredDevice Link(RegisteredDevice device)
    {
        device.Client = Clients.FirstOrDefault(c => c.Id == device.ClientId);
        device.DeviceType = DeviceTypes.FirstOrDefault(t => t.Id == device.DeviceTypeId);
        device.BranchLocation = BranchLocations.FirstOrDefault(b => b.Id == device.BranchLocationId);
        return device;
    }
}
