/*
 * Devices and reference data over the company API. An unknown device or a branch without a
 * licence comes back as null; an unreachable API throws.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ZentaVel.Core.DTOs;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Models;

namespace ZentaVel.Core.Services
{
    public class DeviceService : IDeviceService
    {
        private readonly HttpClient _httpClient;

        public DeviceService(AppConfig config)
        {
            // Shares AuthService's client setup, so every request goes to the API base URL with
            // the X-Api-Key header, while this instance owns a separate HttpClient.
            _httpClient = AuthService.CreateApiClient(config.Api);
        }

        public async Task<RegisteredDevice?> GetDeviceStatusAsync(string hardwareId)
        {
            // The hardware id is escaped so characters such as '/' or '?' stay inside a single
            // path segment.
            using var response = await _httpClient.GetAsync($"api/devices/{Uri.EscapeDataString(hardwareId)}");
            // A 404 means the device is not registered and gives null; any other failing status
            // makes EnsureSuccessStatusCode throw HttpRequestException.
            if (response.StatusCode == HttpStatusCode.NotFound) return null;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<RegisteredDevice>();
        }

        public async Task<(bool success, string message)> RegisterDeviceAsync(RegisterDeviceDto dto)
        {
            using var response = await _httpClient.PostAsJsonAsync("api/devices/register", dto);
            if (!response.IsSuccessStatusCode)
            {
                // The message is the API's "error" field, or the status, such as "409 Conflict",
                // when the body has none.
                return (false, await AuthService.ReadErrorAsync(response));
            }
            return (true, "Urządzenie zostało zarejestrowane.");
        }

        public Task<List<Client>?> GetClientsAsync()
        {
            // GetFromJsonAsync throws on a failing status; the result is null only when the body
            // is JSON null.
            return _httpClient.GetFromJsonAsync<List<Client>>("api/clients");
        }

        public Task<List<DeviceType>?> GetDeviceTypesAsync()
        {
            return _httpClient.GetFromJsonAsync<List<DeviceType>>("api/devicetypes");
        }

        public Task<List<BranchLocation>?> GetBranchLocationsAsync(int clientId)
        {
            return _httpClient.GetFromJsonAsync<List<BranchLocation>>($"api/clients/{clientId}/branches");
        }

        public async Task<bool> UpdateDeviceAsync(int deviceId, UpdateRegisteredDeviceDto dto)
        {
            using var response = await _httpClient.PutAsJsonAsync($"api/devices/{deviceId}", dto);
            // A refused update gives false with no reason, while a network failure still throws.
            return response.IsSuccessStatusCode;
        }

        public async Task<string?> GetMirorexLicenseAsync(int branchLocationId)
        {
            using var response = await _httpClient.GetAsync($"api/licenses/mirorex/{branchLocationId}");
            if (response.StatusCode == HttpStatusCode.NotFound) return null;
            response.EnsureSuccessStatusCode();
            var licence = await response.Content.ReadFromJsonAsync<BranchLicense>();
            // Also null when the body is null or carries no MirorexLic.
            return licence?.MirorexLic;
        }
    }
}
