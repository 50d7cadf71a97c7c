using System;
using System.Threading.Tasks;
using ZentaVel.Core.Models; 
using Microsoft.Extensions.Options;
using Velopack;
using Velopack.Locators;
using Velopack.Sources;

namespace ZentaVel.UI.Services;

public interface IUpdateService
{
    Task CheckForUpdatesAsync();
}

/// <summary>
/// Implements the update contract of the Core (global IUpdateService) on Velopack; the UI-local
/// interface above is not used by it.
/// </summary>
public class UpdateService : global::IUpdateService
{
    private readonly UpdateConfig _settings;

    public UpdateService(IOptions<AppConfig> options)
    {
        _settings = options.Value.Updates;
    }

    /// <summary>
    /// The version Velopack installed, or the assembly's version when the program was not
    /// installed by Velopack.
    /// </summary>
    public string CurrentVersion =>
        (VelopackLocator.IsCurrentSet ? VelopackLocator.Current.CurrentlyInstalledVersion?.ToString() : null)
        ?? typeof(UpdateService).Assembly.GetName().Version?.ToString(3)
        ?? "0.0.0";

    private UpdateManager CreateManager() =>
        new UpdateManager(new GithubSource(_settings.UpdateUrl, _settings.AccessToken, false));

    /// <summary>
    /// Returns Velopack's UpdateInfo, or null when there is no update, no UpdateUrl or the check fails.
    /// </summary>
    public async Task<object?> CheckForUpdatesAsync()
    {
        try
        {
            // An empty or missing UpdateUrl turns the check into a silent no-op, so builds without
            // update settings never contact a source.
            if (string.IsNullOrEmpty(_settings.UpdateUrl)) return null;

            var manager = CreateManager();
            
            return await manager.CheckForUpdatesAsync();
        }
        catch (Exception ex)
        {
            // Every failure, including network and token errors, is swallowed here, so the user
            // sees no message when a check fails.
            System.Diagnostics.Debug.WriteLine($"Update check failed: {ex.Message}");
            return null;
        }
    }

    public async Task ApplyUpdateAsync(object update)
    {
        if (update is not UpdateInfo newVersion) return;
        try
        {
            var manager = CreateManager();
            System.Windows.MessageBox.Show(
                $"Update {newVersion.TargetFullRelease.Version} dostepny. Pobieranie...", 
                "Aktualizacja");
            
            await manager.DownloadUpdatesAsync(newVersion);
            // ApplyUpdatesAndRestart exits the process, so nothing placed after this call in
            // the method would run.
            manager.ApplyUpdatesAndRestart(newVersion);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Update failed: {ex.Message}");
            System.Windows.MessageBox.Show($"Nie udało się zainstalować aktualizacji: {ex.Message}", "Aktualizacja");
        }
    }
}
