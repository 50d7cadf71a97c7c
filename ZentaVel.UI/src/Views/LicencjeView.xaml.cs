/*
 * Gets a license package from the configured API for the current branch location. It can save the
 * package to a fixed folder, or unpack it next to Serialenc.exe and start that program elevated.
 * Both button handlers go through DownloadLicenseToFolderAsync, which shows every failure in a
 * message box itself and returns null, so callers only test for an empty path. Each handler
 * disables its button for the whole operation and re-enables it in finally.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ZentaVel.Core.Models;
using ZentaVel.Core.Interfaces;

namespace ZentaVel.UI.Views
{
    public partial class LicencjeView : UserControl
    {
        private readonly AppConfig _config;
        /// <summary>
        /// Every instance of the view shares this one client, so the API key is added to each
        /// request message and not to the client's default headers.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public LicencjeView(AppConfig config)
        {
            _config = config;
            InitializeComponent();
        }

        /// <summary>
        /// Returns the full path of the saved file, or null after a message for a missing location,
        /// incomplete API settings, a non-success status or any exception; an existing file with
        /// the same name is replaced because the stream opens with FileMode.Create.
        /// </summary>
        private async Task<string> DownloadLicenseToFolderAsync(string targetDirectory)
        {
            try
            {
                // Pobieramy ID lokalizacji
                var mainVm = this.DataContext as ZentaVel.UI.ViewModels.MainViewModel ?? (Window.GetWindow(this) as MainWindow)?.DataContext as ZentaVel.UI.ViewModels.MainViewModel;
                // mainVm comes from this control's DataContext or, failing that, the hosting
                // window's; without it or without a location ID no request is made.
                if (mainVm == null || !mainVm.CurrentBranchLocationId.HasValue)
                {
                    MessageBox.Show("Nie zidentyfikowano lokalizacji urządzenia.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return null;
                }

                int locationId = mainVm.CurrentBranchLocationId.Value;
                if (_config.Api == null || string.IsNullOrEmpty(_config.Api.BaseUrl) || string.IsNullOrEmpty(_config.Api.ApiKey))
                {
                    MessageBox.Show("Błąd konfiguracji API (BaseUrl lub ApiKey).", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                // TrimEnd prevents a double slash, so a BaseUrl of "x/" with location 7 gives
                // "x/api/licenses/download/mirorex/7", the same as "x" would.
                string apiUrl = $"{_config.Api.BaseUrl.TrimEnd('/')}/api/licenses/download/mirorex/{locationId}";

                using (var request = new HttpRequestMessage(HttpMethod.Get, apiUrl))
                {
                    request.Headers.Add("X-Api-Key", _config.Api.ApiKey);
                    
                    var response = await _httpClient.SendAsync(request);

                    // Any non-success status ends the download: 401 and 403 get a fixed
                    // access-denied text, and other codes show the reason phrase followed by the
                    // response body.
                    if (!response.IsSuccessStatusCode)
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        {
                            MessageBox.Show("Odmowa dostępu do API (401/403).", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            var error = await response.Content.ReadAsStringAsync();
                            MessageBox.Show($"Błąd pobierania licencji: {response.ReasonPhrase}\n{error}", "Błąd API", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        return null;
                    }

                    // Pobieranie nazwy pliku z nagłówka lub domyślna
                    string fileName = "licencja.zip";
                    // The quotes are trimmed and Path.GetFileName keeps only the last segment, so
                    // a header name "dir/lic.zip" is saved as lic.zip inside targetDirectory; an
                    // empty result keeps licencja.zip.
                    if (response.Content.Headers.ContentDisposition?.FileName != null)
                    {
                        string headerFileName = Path.GetFileName(response.Content.Headers.ContentDisposition.FileName.Trim('"'));
                        if (!string.IsNullOrEmpty(headerFileName))
                        {
                            fileName = headerFileName;
                        }
                    }

                    if (!Directory.Exists(targetDirectory)) 
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }

                    string destinationPath = Path.Combine(targetDirectory, fileName);

                    using (var fs = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await response.Content.CopyToAsync(fs);
                    }

                    return destinationPath;
                }
            }
            catch (Exception ex)
            {
                // Failures in the request, folder creation or file write all end here, so callers
                // get null instead of an exception.
                MessageBox.Show($"Wystąpił błąd podczas pobierania: {ex.Message}", "Wyjątek", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Downloads into SerialEnc under the application's base directory, extracts there over
        /// existing files, deletes the package and starts Serialenc.exe from that folder. Each step
        /// stops the chain on failure, and the returns inside try still pass through finally, so
        /// the button is re-enabled.
        /// </summary>
        private async void LaunchSerialenc_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button != null) button.IsEnabled = false;

            try
            {
                // 1. Pobieranie do ustalonego folderu
                string serialEncFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SerialEnc");
                string licenseZipPath = await DownloadLicenseToFolderAsync(serialEncFolder);

                if (string.IsNullOrEmpty(licenseZipPath)) return;

                // 2. Wypakowanie licencji do ustalonego folderu
                try
                {
                    string baseFolder = Path.GetFullPath(serialEncFolder);
                    // The trailing separator makes the prefix test exact: without it, a resolved
                    // path in a sibling folder such as SerialEnc2 would still start with the
                    // SerialEnc path.
                    if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        baseFolder += Path.DirectorySeparatorChar;
                    }

                    using (ZipArchive archive = ZipFile.OpenRead(licenseZipPath))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            // Entries with an empty Name are directory entries and are skipped;
                            // their folders are created from the file paths instead.
                            if (!string.IsNullOrEmpty(entry.Name))
                            {
                                string extractPath = Path.GetFullPath(Path.Combine(baseFolder, entry.FullName));
                                // An entry such as ..\x.dll resolves above baseFolder and throws,
                                // which stops the loop, leaves already extracted files in place
                                // and keeps the package undeleted.
                                if (!extractPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                                {
                                    throw new InvalidDataException($"Nieprawidłowa ścieżka w archiwum: {entry.FullName}");
                                }
                                
                                var fullExtractDir = Path.GetDirectoryName(extractPath);
                                if (!Directory.Exists(fullExtractDir))
                                {
                                    Directory.CreateDirectory(fullExtractDir);
                                }
                                
                                entry.ExtractToFile(extractPath, overwrite: true);
                            }
                        }
                    }
                    
                    // Usuwamy paczkę licencji
                    File.Delete(licenseZipPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Błąd podczas rozpakowywania licencji: {ex.Message}", "Błąd ZIP", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 3. Uruchamianie programu
                string programPath = Path.Combine(serialEncFolder, "Serialenc.exe");

                if (!File.Exists(programPath))
                {
                    MessageBox.Show($"Nie znaleziono programu: {programPath}\nUpewnij się, że folder SerialEnc zawiera aplikację.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The runas verb requires UseShellExecute and makes Windows ask for elevation;
                // declining the prompt makes Process.Start throw, which the outer catch reports.
                var startInfo = new ProcessStartInfo(programPath)
                {
                    WorkingDirectory = serialEncFolder,
                    UseShellExecute = true,
                    Verb = "runas", // Wymaga uprawnień admina
                    WindowStyle = ProcessWindowStyle.Normal
                };

                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd uruchamiania SerialEnc: {ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (button != null) button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Saves the package unchanged to a fixed folder and reports its path. There is no catch
        /// because the download helper handles its own errors; try/finally only re-enables the
        /// button.
        /// </summary>
        private async void DownloadLicenceFile_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button != null) button.IsEnabled = false;

            try
            {
                string licenseFolder = "C:\\Coma\\Licencje";
                string downloadedPath = await DownloadLicenseToFolderAsync(licenseFolder);
                if (!string.IsNullOrEmpty(downloadedPath))
                {
                    MessageBox.Show($"Pobrano plik licencji do:\n{downloadedPath}", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                if (button != null) button.IsEnabled = true;
            }
        }

        private void BackToDashboard_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Window.GetWindow(this) as MainWindow;
            mainWindow?.NavigateToDashboard();
        }
    }
}
