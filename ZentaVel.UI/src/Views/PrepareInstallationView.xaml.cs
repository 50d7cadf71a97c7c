/*
 * On Loaded the view fills _items with a header row per category followed by its program rows,
 * taken from the FTP software folder and ExternalSoftware. PreparePackage_Click downloads each
 * selected row and the chosen ESET installer into a new temporary folder, asking after each failed
 * download whether to go on, then hands the collected paths to IPackageBuilder. Once that folder
 * exists, the finally block passes it to CleanupTempDirectory, closes the FTP connection and
 * enables the button again, whichever way the run ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Models;
using ZentaVel.UI.ViewModels;

namespace ZentaVel.UI.Views
{
    /// <summary>
    /// Builds an installation package: the chosen programs of the FTP software folder and of
    /// ExternalSoftware, plus the client's ESET installer, fetched into a temporary folder and zipped
    /// into Paths.OutputDirectory. The ESET list comes from MainViewModel, the inherited DataContext.
    /// </summary>
    public partial class PrepareInstallationView : UserControl
    {
        private readonly AppConfig _config;
        private readonly IFtpService _ftpService;
        private readonly IPackageBuilder _packageBuilder;
        /// <summary>
        /// Static, so one client serves all instances; it has no base address, so every URL it gets
        /// must be absolute.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// A flat list mixing CategoryHeaderItem and SoftwareListItem rows, bound to
        /// SoftwareListBox; the selection is read back from it with OfType.
        /// </summary>
        private readonly ObservableCollection<ListItem> _items = new ObservableCollection<ListItem>();

        public PrepareInstallationView(AppConfig config, IFtpService ftpService, IPackageBuilder packageBuilder)
        {
            _config = config;
            _ftpService = ftpService;
            _packageBuilder = packageBuilder;
            InitializeComponent();
            SoftwareListBox.ItemsSource = _items;
            // Loaded can fire again when the view is reattached, and each time the list is rebuilt
            // from scratch, since it is cleared before refilling.
            Loaded += async (s, e) => await LoadSoftwareListAsync();
        }

        /// <summary>
        /// Every file under Ftp.SoftwarePath goes under the folder directly below it (files lying in
        /// the software folder itself under "inne"), then the ExternalSoftware entries; shown as a
        /// header row per category followed by its programs.
        /// </summary>
        private async Task LoadSoftwareListAsync()
        {
            StatusText.Text = "Wczytywanie listy programów...";
            var software = new List<SoftwareItem>();
            try
            {
                // For SoftwarePath "soft/" the prefix becomes "/soft/", so "/soft/biuro/app.exe"
                // falls in category "biuro" and "/soft/app.exe" in "inne"; an empty path gives the
                // prefix "/".
                var prefix = "/" + _config.Ftp.SoftwarePath.Trim('/');
                prefix = prefix.TrimEnd('/') + "/";
                foreach (var remotePath in await _ftpService.ListFilesAsync(_config.Ftp.SoftwarePath))
                {
                    // A path outside the prefix is used whole, minus its leading slashes.
                    var relative = remotePath.StartsWith(prefix) ? remotePath.Substring(prefix.Length) : remotePath.TrimStart('/');
                    var parts = relative.Split('/');
                    software.Add(new SoftwareItem
                    {
                        Name = Path.GetFileNameWithoutExtension(remotePath),
                        Category = parts.Length > 1 ? parts[0] : "inne",
                        SourceType = SoftwareSourceType.Ftp,
                        RemotePath = remotePath
                    });
                }
                await _ftpService.DisconnectAsync();
                StatusText.Text = string.Empty;
            }
            catch (Exception ex)
            {
                // The error stays visible, but the ExternalSoftware entries below are still
                // listed.
                StatusText.Text = $"Nie można odczytać listy programów z serwera FTP: {ex.Message}";
            }

            // External entries keep their own Category, so one that matches an FTP folder name
            // joins that group.
            software.AddRange(_config.ExternalSoftware ?? new List<SoftwareItem>());

            _items.Clear();
            foreach (var category in software.GroupBy(s => s.Category).OrderBy(g => g.Key))
            {
                _items.Add(new CategoryHeaderItem { CategoryName = category.Key, ItemCount = category.Count() });
                foreach (var item in category.OrderBy(s => s.Name))
                {
                    _items.Add(new SoftwareListItem { Software = item });
                }
            }
        }

        private async void PreparePackage_Click(object sender, RoutedEventArgs e)
        {
            var selected = _items.OfType<SoftwareListItem>().Where(i => i.IsSelected).ToList();
            // Null when no installer is chosen or when the DataContext is not a MainViewModel.
            var eset = (DataContext as MainViewModel)?.SelectedEsetInstaller;
            if (selected.Count == 0 && eset == null)
            {
                StatusText.Text = "Wybierz programy do paczki.";
                return;
            }

            // Disabled so that a second click cannot start another run of this async handler; the
            // finally block enables it again.
            PreparePackageButton.IsEnabled = false;
            string tempDir = Path.Combine(Path.GetTempPath(), $"ZentaVel_paczka_{Guid.NewGuid()}");
            Directory.CreateDirectory(tempDir);
            try
            {
                var files = new List<string>();
                foreach (var row in selected)
                {
                    row.Status = "Pobieranie...";
                    StatusText.Text = $"Pobieranie: {row.Software.Name}";
                    try
                    {
                        files.Add(await FetchAsync(row.Software, tempDir));
                        row.Status = "Pobrano";
                    }
                    catch (Exception ex)
                    {
                        row.Status = $"Błąd: {ex.Message}";
                        // Choosing to stop returns at once; the finally block still calls
                        // CleanupTempDirectory, disconnects and re-enables the button.
                        if (!ContinueWithout(row.Software.Name, ex))
                        {
                            StatusText.Text = "Przerwano przygotowanie paczki.";
                            return;
                        }
                    }
                }

                if (eset != null)
                {
                    StatusText.Text = $"Pobieranie: {eset.DisplayName}";
                    try
                    {
                        // The ESET download has no row, so only the status line and the dialog
                        // report its failure.
                        files.Add(await DownloadHttpAsync(eset.DownloadUrl, tempDir));
                    }
                    catch (Exception ex)
                    {
                        if (!ContinueWithout(eset.DisplayName, ex))
                        {
                            StatusText.Text = "Przerwano przygotowanie paczki.";
                            return;
                        }
                    }
                }

                StatusText.Text = "Tworzenie paczki ZIP...";
                var zipPath = Path.Combine(_config.Paths.OutputDirectory, $"Paczka_{DateTime.Now:yyyy-MM-dd_HHmmss}.zip");
                // The zipping runs on a thread-pool thread to keep the UI responsive; the path it
                // returns is the one shown.
                zipPath = await Task.Run(() => _packageBuilder.CreatePackage(files, zipPath));
                StatusText.Text = $"Paczka gotowa: {zipPath}";
            }
            catch (Exception ex)
            {
                StatusText.Text = $"Błąd tworzenia paczki: {ex.Message}";
            }
            finally
            {
                _packageBuilder.CleanupTempDirectory(tempDir);
                // Disconnect errors are swallowed so they cannot replace the result or skip
                // re-enabling the button.
                try { await _ftpService.DisconnectAsync(); } catch { }
                PreparePackageButton.IsEnabled = true;
            }
        }

        private static bool ContinueWithout(string name, Exception ex)
        {
            // The callers stop the whole package when this returns false.
            return CustomMessageBox.Show(
                $"Nie udało się pobrać: {name}\n{ex.Message}\n\nKontynuować bez tego programu?",
                "Błąd pobierania", "Kontynuuj", "Przerwij");
        }

        /// <summary>
        /// Ftp items come from the COMA FTP server, HttpDirect ones from their URL.
        /// </summary>
        private async Task<string> FetchAsync(SoftwareItem software, string tempDir)
        {
            if (software.SourceType == SoftwareSourceType.HttpDirect)
            {
                // A missing Url becomes an empty string, so the download fails and the caller's
                // continue-or-stop question handles it.
                return await DownloadHttpAsync(software.Url ?? string.Empty, tempDir);
            }

            // The local copy takes only the remote file name, so the category folders are not
            // recreated in the temporary folder.
            var localPath = Path.Combine(tempDir, Path.GetFileName(software.RemotePath ?? string.Empty));
            await _ftpService.DownloadFileAsync(software.RemotePath ?? string.Empty, localPath);
            return localPath;
        }

        /// <summary>
        /// Saves the file under the name of its Content-Disposition header, else the last segment of
        /// the URL.
        /// </summary>
        private static async Task<string> DownloadHttpAsync(string url, string tempDir)
        {
            // ResponseHeadersRead lets the body stream into the file instead of being buffered in
            // memory first.
            using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();

            // The header name may be quoted, hence the Trim; GetFileName drops any folder part, so
            // only a bare name is combined with tempDir.
            var fileName = Path.GetFileName(response.Content.Headers.ContentDisposition?.FileName?.Trim('"') ?? string.Empty);
            if (string.IsNullOrEmpty(fileName))
            {
                // A URL path of /pobierz/setup.exe with the query ?v=2 gives setup.exe, since
                // LocalPath excludes the query.
                fileName = Path.GetFileName(new Uri(url).LocalPath);
            }

            var localPath = Path.Combine(tempDir, fileName);
            using (var fs = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                await response.Content.CopyToAsync(fs);
            }
            return localPath;
        }

        private void BackToDashboard_Click(object sender, RoutedEventArgs e)
        {
            // Outside MainWindow the cast gives null and the click does nothing.
            var mainWindow = Window.GetWindow(this) as MainWindow;
            mainWindow?.NavigateToDashboard();
        }
    }
}
