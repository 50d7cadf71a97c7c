using System;
using System.Threading.Tasks;
using ZentaVel.Core.Models; 
using Microsoft.Extensions.Options;
using Velopack;
using Velopack.Sources;

namespace ZentaVel.UI.Services;

public interface IUpdateService
{
    Task CheckForUpdatesAsync();
}

public class UpdateService : IUpdateService
{
    private readonly UpdateConfig _settings;

    public UpdateService(IOptions<AppConfig> options)
    {
        _settings = options.Value.Updates;
    }

    public async Task CheckForUpdatesAsync()
    {
        try
        {
            // An empty or missing UpdateUrl turns the check into a silent no-op, so builds without
            // update settings never contact a source.
            if (string.IsNullOrEmpty(_settings.UpdateUrl)) return;

            var manager = new UpdateManager(
                new GithubSource(_settings.UpdateUrl, _settings.AccessToken, false));
            
            var newVersion = await manager.CheckForUpdatesAsync();
            
            if (newVersion != null)
            {
                System.Windows.MessageBox.Show(
                    $"Update {newVersion.TargetFullRelease.Version} dostepny. Pobieranie...", 
                    "Aktualizacja");
                
                await manager.DownloadUpdatesAsync(newVersion);
                // ApplyUpdatesAndRestart exits the process, so nothing placed after this call in
                // the method would run.
                manager.ApplyUpdatesAndRestart(newVersion);
            }
        }
        catch (Exception ex)
        {
            // Every failure, including network and token errors, is swallowed here, so the user
            // sees no message when a check fails.
            System.Diagnostics.Debug.WriteLine($"Update check failed: {ex.Message}");
        }
    }
}
