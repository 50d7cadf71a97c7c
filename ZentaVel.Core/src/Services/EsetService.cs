/*
 * Reads the ESET installers of a client from the ESET account of the Auth section: signs in for an
 * access token, fetches the installer list with it and keeps the installers whose display name
 * names the client (and the branch, when a branch code is given). A refused sign-in or an
 * unreachable service throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ZentaVel.Core.Models;

namespace ZentaVel.Core.Services
{
    public class EsetService : IEsetService
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly AuthOptions _auth;

        public EsetService(AppConfig config)
        {
            _auth = config.Auth;
        }

        public async Task<List<EsetInstaller>> GetInstallersForClientAsync(string clientShortCode, string? clientName = null, string? branchLocationCode = null)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = _auth.User,
                ["password"] = _auth.Pass
            });
            using var tokenResponse = await _httpClient.PostAsync(_auth.TokenUrl, form);
            tokenResponse.EnsureSuccessStatusCode();
            var token = (await tokenResponse.Content.ReadFromJsonAsync<EsetAuthResponse>())?.AccessToken
                ?? throw new InvalidOperationException("Brak tokenu dostępu ESET w odpowiedzi.");

            using var request = new HttpRequestMessage(HttpMethod.Get, _auth.InstallersUrl);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
            var installers = (await response.Content.ReadFromJsonAsync<EsetInstallerResponse>())?.Installers ?? new List<EsetInstaller>();

            return installers
                .Where(i => (Names(i, clientShortCode) || Names(i, clientName))
                            && (string.IsNullOrEmpty(branchLocationCode) || Names(i, branchLocationCode)))
                .ToList();
        }

        private static bool Names(EsetInstaller installer, string? term)
        {
            return !string.IsNullOrEmpty(term) && (installer.InstallerName?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false);
        }
    }
}
