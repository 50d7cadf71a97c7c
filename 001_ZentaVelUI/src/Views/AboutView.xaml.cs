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

    public AboutView(IUpdateService updateService)
    {
        InitializeComponent();
        _updateService = updateService;
    }

    /// <summary>
    /// Async void is required for the event handler signature; exceptions are not expected because
    /// CheckForUpdatesAsync catches its own.
    /// </summary>
    private async void CheckForUpdates_Click(object sender, RoutedEventArgs e)
    {
        await _updateService.CheckForUpdatesAsync();
    }

    private void Link_Click(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            // UseShellExecute is needed to open a URI in the default browser on .NET 8; without it
            // Process.Start treats the URI as an executable path.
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
        // Marks the navigation handled so the Hyperlink does not also try to navigate inside the
        // control.
        e.Handled = true;
    }
}
