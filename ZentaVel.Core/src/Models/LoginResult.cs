/*
 * Outcome of a credential login: the token and user name on success, the API's error text otherwise.
 */
namespace ZentaVel.Core.Models
{
    public class LoginResult
    {
        public bool Success { get; set; }
        public string? UserName { get; set; }
        public string Token { get; set; } = string.Empty;
        public string? Error { get; set; }
    }
}
