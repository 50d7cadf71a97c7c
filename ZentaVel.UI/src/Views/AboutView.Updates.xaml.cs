/*
 * Handles the About view's update check and its links: a click checks for a newer version, applies
 * one when found and reports each step in StatusText, while a clicked hyperlink opens outside the
 * view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using ZentaVel.Core.Interfaces;
using ZentaVel.UI.Services;

namespace ZentaVel.UI.Views;

public partial class AboutView : UserControl
{
    private readonly IUpdateService _updateService;

    /// <summary>
    /// Async void is required for the event handler signature; exceptions are not expected because
    /// CheckForUpdatesAsync and ApplyUpdateAsync catch their own.
    /// </summary>
    private async void CheckForUpdates_Click(object sender, RoutedEventArgs e)
    {
        StatusText.Text = "Sprawdzanie aktualizacji...";
        var update = await _updateService.CheckForUpdatesAsync();
        if (update != null)
        {
            StatusText.Text = "Znaleziono nową wersję.";
            await _updateService.ApplyUpdateAsync(update);
        }
        else
        {
            StatusText.Text = $"Brak nowszej wersji (zainstalowana: {_updateService.CurrentVersion}).";
        }
    }

    private void Link_Click(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            // UseShellExecute lets the shell open the address with its default handler; without it
            // Process.Start would try to run the URL as a program.
            Process.Start(new ProcessStartInfo
            {
                FileName = e.Uri.AbsoluteUri,
                UseShellExecute = true
            });
        }
        catch
        {
            // Silent fail
        }
        // Set even when opening failed, so the hyperlink does not also navigate by itself.
        e.Handled = true;
    }
}
