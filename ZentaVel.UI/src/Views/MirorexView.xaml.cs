/*
 * Shows a grid of categories that switches to an item list built from three panels, and downloads
 * fixed installer or module files from the Mirorex FTP host to a place the user picks. Each
 * download handler marks its click handled and starts DownloadMirorexFile without awaiting it.
 * That method asks for a save path, connects, downloads and reports progress through StatusText.
 * Going back to the categories clears that status, and the back button hands navigation to
 * MainWindow.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ZentaVel.Core.Models;
using ZentaVel.Core.Interfaces;
using Microsoft.Win32;

namespace ZentaVel.UI.Views
{
    public partial class MirorexView : UserControl
    {
        private readonly AppConfig _config;
        private readonly IFtpService _ftpService;

        public MirorexView(AppConfig config, IFtpService ftpService)
        {
            _config = config;
            _ftpService = ftpService;
            InitializeComponent();
        }

        private void BackToDashboard_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Window.GetWindow(this) as MainWindow;
            mainWindow?.NavigateToDashboard();
        }

        private void OpenPrograms_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowCategoryView("Programy", ProgramsPanel);
        }

        private void OpenModules_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowCategoryView("Moduły", ModulesPanel);
        }

        private void OpenTools_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowCategoryView("Narzędzia", ToolsPanel);
        }

        /// <summary>
        /// Reverses ShowCategoryView; the panel last shown stays Visible, but it is hidden along
        /// with ItemsGrid.
        /// </summary>
        private void BackToCategories_Click(object sender, RoutedEventArgs e)
        {
            ItemsGrid.Visibility = Visibility.Collapsed;
            CategoriesGrid.Visibility = Visibility.Visible;
            UpdateMirorexStatus("");
        }

        /// <summary>
        /// All three panels are collapsed before the chosen one is made visible, so only one shows
        /// at a time; passing any other element leaves all three hidden.
        /// </summary>
        private void ShowCategoryView(string title, UIElement panelToShow)
        {
            CategoryTitleText.Text = title;
            CategoriesGrid.Visibility = Visibility.Collapsed;
            ItemsGrid.Visibility = Visibility.Visible;

            ProgramsPanel.Visibility = Visibility.Collapsed;
            ModulesPanel.Visibility = Visibility.Collapsed;
            ToolsPanel.Visibility = Visibility.Collapsed;
            
            panelToShow.Visibility = Visibility.Visible;
        }

        // Pobierania Programów
        private void DownloadPCMarket_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Market7/Wersja_aktualna/InstallPCM_x64.exe", "InstallPCM_x64.exe"); }
        /// <summary>
        /// Setting e.Handled stops the click from bubbling to ItemsGrid and switching back to the
        /// categories. The task is discarded because an event handler cannot await it; errors are
        /// caught inside DownloadMirorexFile.
        /// </summary>
        private void DownloadPCPOS_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-POS7/Wersja_aktualna/pcpos7_x64_install.exe", "pcpos7_x64_install.exe"); }
        private void DownloadPCLoyalty_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Loyalty/Wersja_aktualna/pcloyalty-x64.exe", "pcloyalty-x64.exe"); }
        private void DownloadPCGastronom_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Gastronom/Wersja_aktualna/pcgastronom_x64_install.exe", "pcgastronom_x64_install.exe"); }
        private void DownloadMinimarket_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/Mini-Market/Wersja_aktualna/minimarket_x64_install.exe", "minimarket_x64_install.exe"); }

        // Pobierania Modułów
        private void DownloadIBE_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Market7/Moduly/IBE/IBE.zip", "IBE.zip"); }
        /// <summary>
        /// Modules use the same download path as programs; zip modules are saved as downloaded and
        /// are not extracted.
        /// </summary>
        private void DownloadFK_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Market7/Moduly/FK/FK.zip", "FK.zip"); }
        private void DownloadFK_JPK_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Market7/Moduly/FK/FK_JPK.zip", "FK_JPK.zip"); }
        private void DownloadKKScserver_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Market7/Moduly/JPcmRepl/KKScserver-x64.exe", "KKScserver-x64.exe"); }
        private void DownloadJPcmRepl_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) { e.Handled = true; _ = DownloadMirorexFile("/download/PC-Market7/Moduly/JPcmRepl/JPcmRepl-x64.exe", "JPcmRepl-x64.exe"); }
        
        /// <summary>
        /// This opens a fresh FtpService from the Mirorex settings for each download, and the
        /// injected _ftpService is not used. Host, User, Pass and Port come from the Mirorex
        /// section, while the timeouts come from the general Ftp section.
        /// </summary>
        private async Task DownloadMirorexFile(string ftpFilePath, string fileName)
        {
            // Only the Mirorex section and its Host are checked before the dialog; with no host
            // the user is told and nothing else happens.
            if (_config == null || _config.Mirorex == null || string.IsNullOrEmpty(_config.Mirorex.Host))
            {
                MessageBox.Show("Brak konfiguracji FTP Mirorex", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // The suggested name is the file's own name, and the first filter shows all files,
                // so installers and zip modules share one dialog.
                var saveFileDialog = new SaveFileDialog
                {
                    FileName = fileName,
                    Filter = "Wszystkie pliki (*.*)|*.*|Pliki instalacyjne (*.exe)|*.exe|Pliki zip (*.zip)|*.zip",
                    Title = "Zapisz instalator Mirorex"
                };

                // ShowDialog returns bool?, so == true treats both false and null as a cancel,
                // which sets the status to Gotowe instead of downloading.
                if (saveFileDialog.ShowDialog() == true)
                {
                    string localPath = saveFileDialog.FileName;
                    // The status is set before connecting and keeps the downloading text until the
                    // transfer ends or fails.
                    UpdateMirorexStatus($"Pobieranie {fileName}...");

                    // The fifth argument is passed as true for every Mirorex connection; its
                    // meaning is defined by FtpService.
                    using (var ftp = new ZentaVel.Core.Services.FtpService(
                        _config.Mirorex.Host, 
                        _config.Mirorex.User, 
                        _config.Mirorex.Pass, 
                        _config.Mirorex.Port, 
                        true, 
                        _config.Ftp.ConnectTimeout, 
                        _config.Ftp.ReadTimeout))
                    {
                        // Connect, download, success message and disconnect run in that order. The
                        // modal message box keeps the connection open until it is dismissed. An
                        // exception at any step skips the rest, disposes ftp through using and is
                        // reported by the catch below.
                        await ftp.ConnectAsync();
                        await ftp.DownloadFileAsync(ftpFilePath, localPath);
                        UpdateMirorexStatus($"Pobrano: {fileName}");
                        MessageBox.Show($"Plik został pobrany pomyślnie:\n{localPath}", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
                        await ftp.DisconnectAsync();
                    }
                }
                else
                {
                    UpdateMirorexStatus("Gotowe");
                }
            }
            catch (Exception ex)
            {
                // The error text stays in the status line after the box closes, until another
                // download or a return to the categories replaces it.
                UpdateMirorexStatus($"Błąd: {ex.Message}");
                MessageBox.Show($"Wystąpił błąd podczas pobierania:\n{ex.Message}", "Błąd FTP", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UpdateMirorexStatus(string message)
        {
            // Dispatcher.Invoke runs the update on the control's UI thread, so the method can be
            // called from any thread; the null check skips the update while StatusText is not yet
            // set.
            Dispatcher.Invoke(() => 
            {
                if (StatusText != null)
                {
                    StatusText.Text = message;
                }
            });
        }
    }
}
