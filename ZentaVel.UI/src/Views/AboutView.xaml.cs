/*
 * Shows the application's version and opens the company web page given in the configuration. The
 * back button returns to the dashboard through the window that hosts the view.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ZentaVel.Core.Models;

namespace ZentaVel.UI.Views
{
    public partial class AboutView : UserControl
    {
        private readonly AppConfig _config;

        public AboutView(AppConfig config, IUpdateService updateService)
        {
            _config = config;
            _updateService = updateService;
            InitializeComponent();

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            VersionText.Text = $"Wersja: {version?.ToString(3) ?? "0.0.0"}";
        }

        private void OpenCompanySite_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the Services section or CompanyUrl is null or empty.
            if (!string.IsNullOrEmpty(_config.Services?.CompanyUrl))
            {
            try
            {
                // UseShellExecute lets the URL open in the system's default handler instead of
                // being started as an executable.
                Process.Start(new ProcessStartInfo(_config.Services.CompanyUrl) { UseShellExecute = true });
            }
                catch (Exception ex)
                {
                    MessageBox.Show($"Błąd otwierania strony: {ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void OpenLicense_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Funkcjonalność otwierania licencji nie została jeszcze zaimplementowana.", "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void BackToDashboard_Click(object sender, RoutedEventArgs e)
        {
            // Navigation happens only when the hosting window is a MainWindow; otherwise the click
            // has no effect.
            if (Window.GetWindow(this) is MainWindow mainWindow)
            {
                mainWindow.NavigateToDashboard();
            }
        }
    }
}
