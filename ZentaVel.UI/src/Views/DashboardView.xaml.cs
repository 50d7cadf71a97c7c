/*
 * Fills the dashboard's welcome text from the session service, and turns tile clicks into
 * navigation through the hosting MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZentaVel.Core.Services;

namespace ZentaVel.UI.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView(UserSessionService sessionService)
        {
            InitializeComponent();

            // With no session or an empty user name, the welcome text keeps whatever the markup
            // sets.
            if (sessionService != null && !string.IsNullOrEmpty(sessionService.UserName))
            {
                WelcomeText.Text = $"Witaj, {sessionService.UserName}";
            }
        }

        private void PrepareInstallationTile_Click(object sender, MouseButtonEventArgs e)
        {
            // Each tile looks up its host window at click time; if the view is not inside a
            // MainWindow, the click does nothing.
            if (Window.GetWindow(this) is MainWindow mainWindow)
            {
                mainWindow.NavigateToPrepareInstallation();
            }
        }

        private void MirorexTile_Click(object sender, MouseButtonEventArgs e)
        {
            if (Window.GetWindow(this) is MainWindow mainWindow)
            {
                mainWindow.NavigateToMirorex();
            }
        }

        private void SendArchiveTile_Click(object sender, MouseButtonEventArgs e)
        {
            if (Window.GetWindow(this) is MainWindow mainWindow)
            {
                mainWindow.NavigateToSendArchive();
            }
        }
    }
}
