/*
 * Signs the technician in with the company API (base URL and key from the Api section) and keeps
 * the session in UserSessionService. An unreachable API throws, so the caller can tell it from
 * wrong credentials.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using ZentaVel.Core.DTOs;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Models;

namespace ZentaVel.Core.Services
{
    public class AuthService : IAuthService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;

        public AuthService(AppConfig config, UserSessionService sessionService)
        {
            _httpClient = CreateApiClient(config.Api);
            _sessionService = sessionService;
        }

        /// <summary>
        /// An HttpClient on the API's base URL that sends the API key with every request.
        /// </summary>
        internal static HttpClient CreateApiClient(ApiOptions api)
        {
            var client = new HttpClient { BaseAddress = new Uri(api.BaseUrl.TrimEnd('/') + "/") };
            client.DefaultRequestHeaders.Add("X-Api-Key", api.ApiKey);
            return client;
        }

        /// <summary>
        /// The "error" text of a refused request, or its status when the body has none.
        /// </summary>
        internal static async Task<string> ReadErrorAsync(HttpResponseMessage response)
        {
            try
            {
                var body = await response.Content.ReadFromJsonAsync<JsonElement>();
                if (body.ValueKind == JsonValueKind.Object && body.TryGetProperty("error", out var error))
                    return error.GetString() ?? response.ReasonPhrase ?? string.Empty;
            }
            catch (JsonException)
            {
            }
            return $"{(int)response.StatusCode} {response.ReasonPhrase}";
        }

        public async Task<LoginResult> LoginWithCredentialsAsync(string username, string password)
        {
            using var response = await _httpClient.PostAsJsonAsync("api/auth/login", new { username, password });
            if (!response.IsSuccessStatusCode)
            {
                return new LoginResult { Success = false, Error = await ReadErrorAsync(response) };
            }

            var result = (await response.Content.ReadFromJsonAsync<LoginResult>())!;
            result.Success = true;
            return result;
        }

        public Task<string?> GetAccessTokenAsync()
        {
            return Task.FromResult(_sessionService.IsLoggedIn ? _sessionService.AccessToken : null);
        }

        /// <summary>
        /// Whether the API still accepts the token of the current session.
        /// </summary>
        public async Task<bool> LoginAsync()
        {
            var token = await GetAccessTokenAsync();
            if (token == null) return false;

            using var request = new HttpRequestMessage(HttpMethod.Get, "api/auth/session");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using var response = await _httpClient.SendAsync(request);
            return response.IsSuccessStatusCode;
        }

        public async Task<RegisteredDevice?> RegisterDeviceAsync(RegisterDeviceDto deviceDto)
        {
            using var response = await _httpClient.PostAsJsonAsync("api/devices/register", deviceDto);
            return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<RegisteredDevice>() : null;
        }
    }
}
