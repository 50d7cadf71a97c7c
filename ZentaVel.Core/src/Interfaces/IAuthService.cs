/*
 * Authentication contract: credential login returns a LoginResult, LoginAsync returns a plain
 * success flag, and device registration returns a RegisteredDevice or null.
 */
using System.Threading.Tasks;
using ZentaVel.Core.Models;
using ZentaVel.Core.DTOs;

namespace ZentaVel.Core.Interfaces
{
    public interface IAuthService
    {
        /// <summary>
        /// Performs login using provided credentials and returns a structured result.
        /// </summary>
        Task<LoginResult> LoginWithCredentialsAsync(string username, string password);
        Task<bool> LoginAsync();
        Task<string?> GetAccessTokenAsync();
        Task<RegisteredDevice?> RegisterDeviceAsync(RegisterDeviceDto deviceDto);
    }
}
