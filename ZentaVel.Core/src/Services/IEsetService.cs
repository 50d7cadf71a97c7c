/*
 * Contract for listing ESET installers for a client by short code, with an optional client name
 * and branch code that both default to null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ZentaVel.Core.Models;

namespace ZentaVel.Core.Services
{
    public interface IEsetService
    {
        Task<List<EsetInstaller>> GetInstallersForClientAsync(string clientShortCode, string clientName = null, string branchLocationCode = null);
    }
}
