/*
 * Lets the user pick an archive file, either from the list that IArchiveService returns or through
 * a file dialog, and uploads it over FTP to one of two destinations set in AppConfig. The list box
 * also serves as a status display, so GetSelectedFile and IsValidFile together take the selected
 * or first entry and reject status strings. Each send handler swaps its tile's main content for a
 * progress overlay, awaits UploadToFtp, and restores the tile in finally. It logs any failure
 * through LogUploadError. UploadToFtp tries one or more remote paths in turn under one shared
 * timeout and shows a two-second success animation before it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Threading;
using ZentaVel.Core.Models;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Services;
using System.Linq;
using FluentFTP;
using System.ComponentModel;

namespace ZentaVel.UI.Views
{
    public partial class SendArchiveView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Held for the view's lifetime and read at click time, so the handlers use the host,
        /// credential and path values current when each upload starts.
        /// </summary>
        private readonly AppConfig _config;
        private readonly IArchiveService _archiveService;
        // single user-facing searching message
        private const string SearchingMessage = "Szukam archiwów...";

        // Backing field + property so XAML can bind to the name of the file being uploaded.
        private string _uploadingFileName = string.Empty;
        /// <summary>
        /// Bound from XAML through the DataContext set in the constructor; UploadToFtp sets it when
        /// an upload starts and clears it in its finally block.
        /// </summary>
        public string UploadingFileName
        {
            get => _uploadingFileName;
            set
            {
                // Skipping equal values means PropertyChanged is raised only on a real change.
                if (_uploadingFileName == value) return;
                _uploadingFileName = value;
                OnPropertyChanged(nameof(UploadingFileName));
            }
        }

        /// <summary>
        /// DataContext is assigned after InitializeComponent so that the XAML bindings resolve
        /// against this instance.
        /// </summary>
        public SendArchiveView(AppConfig config, IArchiveService archiveService)
        {
            _config = config;
            _archiveService = archiveService;
            InitializeComponent();
            // set DataContext so Binding usage in XAML works (Path=UploadingFileName)
            this.DataContext = this;
        }

        /// <summary>
        /// Prefers the selected item and falls back to the first entry, so a single-entry list
        /// works without a click; returns null only when the list is empty or the entry is blank.
        /// The result may still be a status message, which is why callers pass it through
        /// IsValidFile.
        /// </summary>
        private string GetSelectedFile()
        {
            if (ArchiveFilesListBox.SelectedItem is string selected && !string.IsNullOrWhiteSpace(selected))
                return selected;

            if (ArchiveFilesListBox.Items.Count > 0)
            {
                var first = ArchiveFilesListBox.Items[0] as string;
                if (!string.IsNullOrWhiteSpace(first))
                    return first;
            }
            return null;
        }

        // Returns true if selection looks like a real file path (not a status string)
        private bool IsValidFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return false;
            // For example, "Szukam archiwów..." is rejected because it starts with a listed
            // prefix, while a path such as "C:\\arch\\a.zip" is accepted.
            return !InvalidFilePrefixes.Any(x => filePath.StartsWith(x));
        }

        private void LogUploadError(string message, Exception ex = null)
        {
            try
            {
                // Appends to a file beside the executable with a sortable timestamp; "none" stands
                // in when no exception is given.
                var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SendArchive_MIROREX_error.log");
                // Any I/O failure is swallowed so logging can never throw from inside the callers'
                // catch and finally blocks.
                File.AppendAllText(log, $"{DateTime.Now:s} - {message}. Exception: {ex?.ToString() ?? "none"}{System.Environment.NewLine}------------------------{System.Environment.NewLine}");
            }
            catch { }
        }

        // Simple helper to format bytes
        private static string FormatBytes(long bytes)
        {
            try
            {
                // Uses 1024-based steps and stops at MB, so 1536 gives "1.5 KB" and 5,000,000
                // gives "4.8 MB"; larger sizes stay in MB.
                if (bytes < 1024) return $"{bytes} B";
                var kb = bytes / 1024.0;
                if (kb < 1024) return $"{kb:0.0} KB";
                var mb = kb / 1024.0;
                return $"{mb:0.0} MB";
            }
            catch { return ""; }
        }

        // Create a normalized remote path string
        private string NormalizeRemotePath(string basePath, string fileName)
        {
            // An empty base yields the bare file name, but UploadToFtp filters out empty bases
            // before calling this.
            if (string.IsNullOrEmpty(basePath)) return fileName;
            // For example, "\\archives//in" with "a.zip" becomes "/archives//in", then
            // "/archives/in", then "/archives/in/a.zip".
            var p = basePath.Replace('\\', '/');
            while (p.Contains("//")) p = p.Replace("//", "/");
            if (!p.EndsWith("/")) p = p + "/";
            return p + fileName;
        }

        private void SetBrowseEnabled(bool enabled)
        {
            // toggle actual Browse button if defined
            BrowseButton.IsEnabled = enabled;
        }

        /// <summary>
        /// A file chosen manually replaces the whole list and becomes the selected entry, so
        /// GetSelectedFile returns it; cancelling the dialog leaves the list unchanged.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == true)
            {
                ArchiveFilesListBox.Items.Clear();
                ArchiveFilesListBox.Items.Add(ofd.FileName);
                ArchiveFilesListBox.SelectedIndex = 0;
                StatusTextBlock.Text = string.Empty;
            }
        }

        /// <summary>
        /// As an async void handler, it catches every exception itself so that none reaches the
        /// dispatcher.
        /// </summary>
        private async void SendMirorex_Click(object sender, MouseButtonEventArgs e)
        {
            var file = GetSelectedFile();
            if (!IsValidFile(file)) return;
            // For MIROREX, an incomplete configuration is logged and the click does nothing. The
            // Coma path makes no such check and relies on UploadToFtp to fail.
            if (_config.Mirorex == null || string.IsNullOrEmpty(_config.Mirorex.Host) || string.IsNullOrEmpty(_config.Mirorex.User) || string.IsNullOrEmpty(_config.Mirorex.Pass) || string.IsNullOrEmpty(_config.Mirorex.MirorexArchivePath))
            {
                LogUploadError("MIROREX configuration is incomplete.");
                return;
            }

            // The main content stays hidden until the finally block below, which includes the
            // success animation that UploadToFtp plays before returning.
            MirorexMainContent.Visibility = Visibility.Collapsed;
            MirorexProgressOverlay.Visibility = Visibility.Visible;
            try
            {
                await UploadToFtp(file, _config.Mirorex.Host, _config.Mirorex.User, _config.Mirorex.Pass, _config.Mirorex.Port, _config.Mirorex.MirorexArchivePath, true);
            }
            catch (Exception ex)
            {
                LogUploadError($"Upload error for file '{file}'", ex);
            }
            finally
            {
                MirorexMainContent.Visibility = Visibility.Visible;
                MirorexProgressOverlay.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same flow as the MIROREX handler, using the Ftp section of the configuration.
        /// </summary>
        private async void SendComa_Click(object sender, MouseButtonEventArgs e)
        {
            var file = GetSelectedFile();
            if (!IsValidFile(file)) return;
            ComaMainContent.Visibility = Visibility.Collapsed;
            ComaProgressOverlay.Visibility = Visibility.Visible;
            try
            {
                await UploadToFtp(file, _config.Ftp.Host, _config.Ftp.User, _config.Ftp.Pass, _config.Ftp.Port, _config.Ftp.ArchivesPath, false);
            }
            catch (Exception ex)
            {
                LogUploadError($"Upload error for file '{file}'", ex);
            }
            finally
            {
                ComaMainContent.Visibility = Visibility.Visible;
                ComaProgressOverlay.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Status text goes into the list itself, which is why IsValidFile screens out the prefixes
        /// of these messages.
        /// </summary>
        private async void SearchArchivesButton_Click(object sender, RoutedEventArgs e)
        {
            // replace any "no files" entry with single searching message
            ArchiveFilesListBox.Items.Clear();
            ArchiveFilesListBox.Items.Add(SearchingMessage);

            // Both buttons are disabled during the search so a second search or a manual pick
            // cannot change the list while results are pending.
            SearchArchivesButton.IsEnabled = false;
            SetBrowseEnabled(false);
            try
            {
                // The service call runs on the thread pool to keep the UI responsive; the await
                // resumes on the UI thread, so the list box is updated directly afterwards.
                var (results, hostError) = await System.Threading.Tasks.Task.Run(() => _archiveService.ListFilesInArchives());

                // A null result list is treated as empty, which leads to the host-error or
                // not-found message.
                results ??= new List<string>();

                ArchiveFilesListBox.Items.Clear();

                if (results.Count == 0)
                {
                    // if service provided a host error, show that; otherwise show not found
                    var displayMessage = string.IsNullOrEmpty(hostError) ? "Nie znaleziono plików w archiwach." : hostError;
                    ArchiveFilesListBox.Items.Add(displayMessage);
                    // ensure Browse is enabled so user can pick manually
                    SetBrowseEnabled(true);
                    return;
                }

                // Browse stays disabled while a result list is shown; it is enabled again only
                // when a search finds nothing or fails.
                foreach (var r in results) ArchiveFilesListBox.Items.Add(r);
                // disable Browse while list present
                SetBrowseEnabled(false);
            }
            catch (Exception ex)
            {
                ArchiveFilesListBox.Items.Clear();
                ArchiveFilesListBox.Items.Add("Błąd wyszukiwania: " + ex.Message);
                SetBrowseEnabled(true);
            }
            finally
            {
                // Runs on every path, including the early return for empty results.
                SearchArchivesButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread when called from the click handlers, so code after each await
        /// resumes there and the Dispatcher.Invoke calls below run inline. On failure it logs and
        /// rethrows, and the caller's catch logs again.
        /// </summary>
        private async System.Threading.Tasks.Task UploadToFtp(string filePath, string host, string user, string pass, int port, string remoteBase, bool isMirorex)
        {
            // Timeouts always come from the Ftp section, even when uploading to MIROREX.
            using var ftp = new FtpService(host, user, pass, port, isMirorex, _config.Ftp.ConnectTimeout, _config.Ftp.ReadTimeout);
            CancellationTokenSource cts = null;

            try
            {
                var fileName = Path.GetFileName(filePath);

                // show the name of the file being uploaded
                try { Dispatcher.Invoke(() => UploadingFileName = fileName); } catch { UploadingFileName = fileName; }

                // build candidate remote paths and try each in turn
                var candidates = new List<string>();
                // The configured archive path is tried first. For MIROREX, BasePath is kept only
                // as a fallback.
                candidates.Add(remoteBase);

                // If MIROREX and service base path is configured, include base path too
                if (isMirorex && !string.IsNullOrEmpty(_config.Mirorex.BasePath))
                {
                    // The raw-string check drops only exact duplicates; bases that differ only in
                    // slashes are merged by Distinct after normalizing.
                    if (!candidates.Contains(_config.Mirorex.BasePath)) candidates.Add(_config.Mirorex.BasePath);
                }

                // Normalize candidate remote paths (append filename) and dedupe
                var candidateRemotePaths = candidates
                    .Where(b => !string.IsNullOrEmpty(b))
                    .Select(b => NormalizeRemotePath(b, fileName))
                    .Distinct()
                    .ToList();

                // One token covers every candidate path, so the configured minutes limit the whole
                // sequence of attempts and not each attempt on its own.
                cts = new CancellationTokenSource(TimeSpan.FromMinutes(_config.Ftp.UploadTimeoutMinutes));

                // Progress is created on the UI thread, so the callback already arrives there.
                // Only the Coma tile shows numbers, while the MIROREX bar stays indeterminate.
                var progress = new Progress<FtpProgress>(p =>
                {
                    try
                    {
                        // marshal to UI thread and update only Coma overlay elements
                        Dispatcher.Invoke(() =>
                        {
                            var percent = p.Progress;
                            if (!isMirorex)
                            {
                                ComaOverlayProgressBar.Value = percent;
                                ComaProgressPercentText.Text = $"{(int)percent}%";
                                try
                                {
                                    var transferred = p.TransferredBytes;
                                    var total = 0L;
                                    // The total size is estimated from the percentage. For
                                    // example, 5,000,000 bytes at 25 gives 20,000,000, shown as
                                    // "4.8 MB / 19.1 MB"; at 0 percent only the transferred bytes
                                    // are shown.
                                    if (p.Progress > 0) total = (long)(transferred * 100.0 / p.Progress);
                                    var left = FormatBytes(transferred);
                                    var right = total > 0 ? FormatBytes(total) : "";
                                    ComaBytesText.Text = string.IsNullOrEmpty(right) ? left : left + " / " + right;
                                }
                                catch { }
                            }
                        });
                    }
                    catch { }
                });

                bool uploaded = false;
                Exception lastEx = null;
                // Paths are tried in order and the loop stops at the first success. Errors,
                // including a timeout, move on to the next path and keep only the latest
                // exception.
                foreach (var remotePath in candidateRemotePaths)
                {
                    try
                    {
                        if (!isMirorex)
                        {
                            // start pulse animation on tile while uploading (scale the tile content)
                            var pulse = new DoubleAnimation(1.03, TimeSpan.FromMilliseconds(350))
                            {
                                AutoReverse = true,
                                RepeatBehavior = RepeatBehavior.Forever
                            };
                            ComaTileScale.BeginAnimation(ScaleTransform.ScaleXProperty, pulse);
                            ComaTileScale.BeginAnimation(ScaleTransform.ScaleYProperty, pulse);
                        }

                        var ok = await ftp.UploadFileWithProgressAsync(filePath, remotePath, progress, cts.Token);
                        // A false result without an exception also moves on, leaving lastEx
                        // unchanged.
                        if (ok) { uploaded = true; break; }
                    }
                    catch (OperationCanceledException oce)
                    {
                        lastEx = oce;
                    }
                    catch (Exception ex)
                    {
                        lastEx = ex;
                        // continue to next candidate
                    }
                    finally
                    {
                        // stop pulse after each attempt
                        if (!isMirorex)
                        {
                            // Clearing the animations restores the base value, and the explicit
                            // 1.0 sets the tile back to its normal size whatever the animation
                            // left.
                            ComaTileScale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                            ComaTileScale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                            ComaTileScale.ScaleX = 1.0;
                            ComaTileScale.ScaleY = 1.0;
                        }
                    }
                }

                if (!uploaded)
                {
                    LogUploadError($"Upload failed for file '{filePath}'. Attempted paths: {string.Join(";", candidateRemotePaths)}", lastEx);
                    // The generic exception is used only when every attempt returned false without
                    // throwing.
                    throw lastEx ?? new Exception("Upload failed without specific error.");
                }

                // Disconnect errors are ignored because the file is already uploaded at this
                // point.
                try { await ftp.DisconnectAsync(); } catch { }

                // SUCCESS FLOW -----------------------------------------------------------
                if (uploaded && !isMirorex)
                {
                    try
                    {
                        // 1) show Coma success immediately, ensuring progress overlay removed to prevent duplicates
                        Dispatcher.Invoke(() =>
                        {
                            // The progress overlay is hidden here, ahead of the caller's finally,
                            // so progress and success are not visible at the same time.
                            ComaProgressOverlay.Visibility = Visibility.Collapsed;
                            ComaSuccessOverlay.Visibility = Visibility.Visible;
                            // animate Coma success pop
                            var scaleAnim = new DoubleAnimation(1.8, 1.0, TimeSpan.FromMilliseconds(200)) { AutoReverse = true };
                            ComaSuccessScale.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);
                            ComaSuccessScale.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnim);
                        });

                        // 2) pulse/tile recolor in parallel + shadow glow
                        SolidColorBrush borderBrush = null;
                        try
                        {
                            // A missing resource or a brush of another type leaves borderBrush
                            // null, and the recoloring steps are then skipped.
                            borderBrush = (SolidColorBrush)FindResource("ComaTileBorderBrush");
                        }
                        catch { }
                        var originalColor = borderBrush?.Color ?? (Color)ColorConverter.ConvertFromString("#3498DB");
                        var successColor = (Color)ColorConverter.ConvertFromString("#27AE60");

                        // animate brush color change on UI thread
                        if (borderBrush != null)
                        {
                            Dispatcher.Invoke(() => borderBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation(successColor, TimeSpan.FromMilliseconds(200))));
                        }

                        // animate shadow glow to greenish on UI thread
                        try
                        {
                            Dispatcher.Invoke(() =>
                            {
                                ComaTileGlow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(200)));
                                ComaTileGlow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation(0.0, 18.0, TimeSpan.FromMilliseconds(200)));
                            });
                        }
                        catch { }

                        // 3) hold for 2000 ms
                        await System.Threading.Tasks.Task.Delay(2000);

                        // revert brush color
                        if (borderBrush != null)
                        {
                            Dispatcher.Invoke(() => borderBrush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation(originalColor, TimeSpan.FromMilliseconds(200))));
                        }

                        // fade shadow back out on UI thread
                        try
                        {
                            Dispatcher.Invoke(() =>
                            {
                                // The fade starts from the current animated values, so the glow
                                // does not jump before fading out.
                                ComaTileGlow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation(ComaTileGlow.Opacity, 0.0, TimeSpan.FromMilliseconds(200)));
                                ComaTileGlow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation(ComaTileGlow.BlurRadius, 0.0, TimeSpan.FromMilliseconds(200)));
                            });
                        }
                        catch { }

                        // 4) finally hide success overlay (on UI thread) — don't show progress overlay again
                        Dispatcher.Invoke(() =>
                        {
                            // The tile is restored by the caller's finally block after this method
                            // returns.
                            ComaSuccessOverlay.Visibility = Visibility.Collapsed;
                        });
                    }
                    catch { }
                    // Returns here so the MIROREX branch below is skipped.
                    return;
                }
                // MIROREX success flow
                if (uploaded && isMirorex)
                {
                    try
                    {
                        Dispatcher.Invoke(() =>
                        {
                            MirorexProgressOverlay.Visibility = Visibility.Collapsed;
                            MirorexSuccessOverlay.Visibility = Visibility.Visible;
                            // pop
                            var scaleAnim = new DoubleAnimation(1.8, 1.0, TimeSpan.FromMilliseconds(200)) { AutoReverse = true };
                            MirorexSuccessScale.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);
                            MirorexSuccessScale.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnim);
                        });

                        // Matches the Coma hold, keeping the success overlay up for two seconds
                        // before the caller restores the tile.
                        await System.Threading.Tasks.Task.Delay(2000);
                        Dispatcher.Invoke(() =>
                        {
                            MirorexSuccessOverlay.Visibility = Visibility.Collapsed;
                        });
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // bubble error after logging
                LogUploadError($"Unexpected upload error for file '{filePath}'", ex);
                // Rethrows so the click handler's catch can see the failure.
                throw;
            }
            finally
            {
                // clear uploading filename and dispose CTS
                try { Dispatcher.Invoke(() => UploadingFileName = string.Empty); } catch { UploadingFileName = string.Empty; }
                // The FtpService from the using declaration is disposed after this block, when the
                // method exits.
                cts?.Dispose();
            }
        }

        // INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The prefixes match the searching message, the not-found text and the search-error text
        /// that SearchArchivesButton_Click puts into the list.
        /// </summary>
        private static readonly string[] InvalidFilePrefixes = new[] { "Szukam", "Nie znaleziono", "Błąd" };

        private void BackToDashboard_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the view is hosted by a window other than MainWindow.
            if (Window.GetWindow(this) is MainWindow mw)
                mw.NavigateToDashboard();
        }
    }
}
