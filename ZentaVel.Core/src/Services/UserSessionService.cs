/*
 * Keeps the signed-in user name and access token in memory. IsLoggedIn depends on the token alone,
 * so a session started with an empty token counts as logged out.
 */
namespace ZentaVel.Core.Services
{
    public class UserSessionService
    {
        public string? UserName { get; private set; }
        public string? AccessToken { get; private set; }
        public bool IsLoggedIn => !string.IsNullOrEmpty(AccessToken);

        public void StartSession(string userName, string token)
        {
            UserName = userName;
            AccessToken = token;
        }

        public void ClearSession()
        {
            UserName = null;
            AccessToken = null;
        }
    }
}
