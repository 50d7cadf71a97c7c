/*
 * Update contract in the global namespace; versions are passed as untyped object.
 */
using System.Threading.Tasks;

public interface IUpdateService
{
    Task<object> CheckForUpdatesAsync();
    Task ApplyUpdateAsync(object newVersion);
    string CurrentVersion { get; }
}
