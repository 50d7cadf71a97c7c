/*
 * Hosts the shell window. It sets the view model as data context, swaps the central content
 * presenter between views resolved from the dependency injection container, and highlights the
 * matching sidebar button. The dashboard is shown either on load, if the view model already
 * reports enabled app content and nothing is displayed yet, or when the view model raises its
 * login-success event. The client combo box filters the view model's client list as the user
 * types. A 300 ms debounce is shared through one cancellation source, which each new keystroke
 * cuts short.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using ZentaVel.Core.Models;
using ZentaVel.UI.Views;
using Microsoft.Win32;
using ZentaVel.UI.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaVel.UI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used to resolve each view on navigation, so views get their constructor dependencies
        /// (such as the session service) from the container.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly AppConfig _config;
        /// <summary>
        /// Holds the source of the latest debounced search; each keystroke that reaches the filter
        /// cancels and clears it before a new one may be created.
        /// </summary>
        private CancellationTokenSource _searchCts = null;

        /// <summary>
        /// The options value is read once here, and the view model passed in becomes the data
        /// context that the filter handler later casts back to MainViewModel.
        /// </summary>
        public MainWindow(IOptions<AppConfig> options, IServiceProvider serviceProvider, MainViewModel viewModel)
        {
            InitializeComponent();
            _config = options.Value;
            _serviceProvider = serviceProvider;
            
            // Ustawienie poprawnego kontekstu danych do sterowania widocznością okien logowania i rejestracji
            this.DataContext = viewModel;
            
            // Fokus na nazwę użytkownika po załadowaniu okna
            this.Loaded += (s, e) => 
            {
                // Focus can only be moved once the window is loaded, which is why this runs in the
                // Loaded handler rather than in the constructor.
                if (UsernameBox != null) UsernameBox.Focus();
                
                // Jeśli z jakiegoś powodu okno zostało włączone (zalogowany), pokaż dashboard
                if (MainContentPresenter.Content == null && viewModel.IsAppContentEnabled)
                {
                    // This handler and the login-success handler both check for empty content, so
                    // the dashboard is shown once even if both fire.
                    NavigateToDashboard();
                }
            };

            // Subskrybujemy zdarzenie udanego logowania z ViewModelu
            viewModel.LoginSuccess += async () => 
            {
                // Navigates only when nothing is shown yet, so a repeated login event does not
                // replace a view the user has already opened.
                if (MainContentPresenter.Content == null)
                {
                    NavigateToDashboard();
                }
                await Task.CompletedTask;
            };
        }

            // Filtering clients on KeyUp with 300 ms debounce
            private async void RegClientCombo_KeyUp(object sender, KeyEventArgs e)
            {
                // Each accepted keystroke cancels the previous pending search, waits 300 ms, then
                // filters on a worker thread. Only the last keystroke of a quick burst reaches the
                // list update, because earlier delays are cancelled and throw
                // TaskCanceledException.
                var comboBox = (ComboBox)sender;

                // Ignore arrow keys and Enter
                if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Enter ||
                    e.Key == Key.Left || e.Key == Key.Right)
                {
                    // Navigation keys return before the cancel step, so the user can move through
                    // suggestions without restarting a search; a search already pending still
                    // completes.
                    return;
                }

                // The client list comes from MainViewModel; with any other data context nothing is
                // filtered.
                if (DataContext is not ViewModels.MainViewModel vm) return;

                // Cancelling makes the earlier call's delay throw and skip its update; clearing
                // the field means a too-short query leaves no pending source behind.
                if (_searchCts != null)
                {
                    _searchCts.Cancel();
                    _searchCts = null;
                }

                string typedText = comboBox.Text ?? "";
                // Matching is case-insensitive because both the query and each field are lowered;
                // typing "Ab" becomes "ab" and matches a client whose ShortCode is "XAB".
                string searchText = typedText.ToLower();
                // A single character such as "a" closes the drop-down and starts no search, while
                // "ab" proceeds.
                if (searchText.Length < 2)
                {
                    comboBox.IsDropDownOpen = false;
                    return;
                }

                // The token is captured locally, so a later keystroke replacing the field does not
                // change what this call checks.
                _searchCts = new CancellationTokenSource();
                var token = _searchCts.Token;

                try
                {
                    // Debounce: a keystroke within 300 ms cancels this delay, so typing "abc"
                    // quickly runs only the search for "abc".
                    await Task.Delay(300, token);

                    // The editable text box inside the combo box template is looked up so that the
                    // typed text and caret can be restored after ItemsSource is replaced; if the
                    // part is missing, FindName gives null and the restore is skipped.
                    var textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
                    int cursorPosition = textBox != null ? textBox.CaretIndex : 0;

                    // Filtering runs off the UI thread; the token only stops the work from
                    // starting if it is already cancelled, not midway through.
                    var filtered = await Task.Run(() =>
                    {
                        // A null client list yields an empty result, which closes the drop-down.
                        if (vm.AllClientsList == null) return new List<Core.Models.Client>();
                        
                        // A client matches if either its Name or its ShortCode contains the query;
                        // null fields are skipped rather than throwing.
                        return vm.AllClientsList
                            .Where(c => (c.Name != null && c.Name.ToLower().Contains(searchText)) || 
                                        (c.ShortCode != null && c.ShortCode.ToLower().Contains(searchText))) 
                            .ToList();
                    }, token);

                    // A keystroke during filtering cancels the token, so stale results are
                    // discarded instead of overwriting newer ones.
                    if (!token.IsCancellationRequested)
                    {
                        comboBox.ItemsSource = filtered;
                        // The drop-down opens only when there is at least one match.
                        if (filtered.Any())
                        {
                            comboBox.IsDropDownOpen = true;
                        }
                        else
                        {
                            comboBox.IsDropDownOpen = false;
                        }

                        // The text and caret saved earlier are written back after ItemsSource is
                        // replaced, so the user's input stays exactly as typed.
                        if (textBox != null)
                        {
                            textBox.Text = typedText;
                            textBox.CaretIndex = cursorPosition;
                        }
                    }
                }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
            }
    }





        /// <summary>
        /// Resolves the view from the container on every call; whether this gives a new or a shared
        /// instance depends on how T is registered, and an unregistered T throws.
        /// </summary>
        private void NavigateToView<T>() where T : FrameworkElement
        {
            var view = _serviceProvider.GetRequiredService<T>();
            MainContentPresenter.Content = view;
        }

        /// <summary>
        /// Each NavigateTo method pairs a view type with a sidebar key, and that key must equal a
        /// case label in UpdateSidebarSelection or no button is highlighted.
        /// </summary>
        public void NavigateToDashboard()
        {
            NavigateToView<DashboardView>();
            UpdateSidebarSelection("Dashboard");
        }

        public void NavigateToPrepareInstallation()
        {
            NavigateToView<PrepareInstallationView>();
            UpdateSidebarSelection("PrepareInstallation");
        }

        public void NavigateToMirorex()
        {
            NavigateToView<MirorexView>();
            UpdateSidebarSelection("Mirorex");
        }

        public void NavigateToSendArchive()
        {
            NavigateToView<SendArchiveView>();
            UpdateSidebarSelection("SendArchive");
        }

        public void NavigateToKonfiguracje()
        {
            NavigateToView<KonfiguracjeView>();
            UpdateSidebarSelection("Konfiguracje");
        }

        public void NavigateToLicencje()
        {
            NavigateToView<LicencjeView>();
            UpdateSidebarSelection("Licencje");
        }

        public void NavigateToAbout()
        {
            NavigateToView<AboutView>();
            UpdateSidebarSelection("About");
        }

        /// <summary>
        /// Resets every sidebar button to a transparent background, then paints only the one
        /// matching the key; an unknown key leaves all of them transparent.
        /// </summary>
        private void UpdateSidebarSelection(string selected)
        {
            DashboardButton.Background = System.Windows.Media.Brushes.Transparent;
            PrepareInstallationButton.Background = System.Windows.Media.Brushes.Transparent;
            MirorexButton.Background = System.Windows.Media.Brushes.Transparent;
            SendArchiveButton.Background = System.Windows.Media.Brushes.Transparent;
            KonfiguracjeButton.Background = System.Windows.Media.Brushes.Transparent;
            LicencjeButton.Background = System.Windows.Media.Brushes.Transparent;
            AboutButton.Background = System.Windows.Media.Brushes.Transparent;

            // The active brush is parsed from a hex string on each call.
            var activeColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1C2026"));

            switch (selected)
            {
                case "Dashboard":
                    this.DashboardButton.Background = activeColor;
                    break;
                case "PrepareInstallation":
                    this.PrepareInstallationButton.Background = activeColor;
                    break;
                case "Mirorex":
                    this.MirorexButton.Background = activeColor;
                    break;
                case "SendArchive":
                    this.SendArchiveButton.Background = activeColor;
                    break;
                case "Konfiguracje":
                    this.KonfiguracjeButton.Background = activeColor;
                    break;
                case "Licencje":
                    this.LicencjeButton.Background = activeColor;
                    break;
                case "About":
                    this.AboutButton.Background = activeColor;
                    break;
            }
        }

        /// <summary>
        /// Sidebar clicks go through the same public NavigateTo methods that the dashboard tiles
        /// call.
        /// </summary>
        private void DashboardButton_Click(object sender, RoutedEventArgs e) => NavigateToDashboard();

        private void PrepareInstallationButton_Click(object sender, RoutedEventArgs e)
        {
            NavigateToPrepareInstallation();
        }

        private void MirorexButton_Click(object sender, RoutedEventArgs e) => NavigateToMirorex();

        private void SendArchiveButton_Click(object sender, RoutedEventArgs e) => NavigateToSendArchive();

        private void KonfiguracjeButton_Click(object sender, RoutedEventArgs e) => NavigateToKonfiguracje();

        private void LicencjeButton_Click(object sender, RoutedEventArgs e) => NavigateToLicencje();

        private void AboutButton_Click(object sender, RoutedEventArgs e) => NavigateToAbout();
    }
}
