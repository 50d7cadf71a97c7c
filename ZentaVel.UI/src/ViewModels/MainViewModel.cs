/*
 * View model for the application's main window. It identifies this machine by hardware ID,
 * hostname and IP address, asks the device service whether that ID is registered, and from the
 * answer either unlocks the content, opens a registration form or asks the user to log in. At
 * construction a device check starts and a timer begins polling for updates; a successful login
 * runs the device check again. A successful registration also re-runs the device check. The stored
 * hardware ID links lookup and registration, and `_pendingUpdate` links the update checks to the
 * update command.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZentaVel.Core.DTOs;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Models;
using System.Collections.ObjectModel;
using ZentaVel.Core.Services;
using System.Windows.Media;
using System.Windows;
using System.Net.NetworkInformation;

namespace ZentaVel.UI.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private readonly IUpdateService _updateService;
    private readonly System.Windows.Threading.DispatcherTimer _updateTimer;
    /// <summary>
    /// Holds the last update object returned by the update service. It is typed dynamic, and the
    /// prompt code reads `TargetFullRelease.Version` from it. It stays null until a check finds an
    /// update, and `ExecuteUpdateAsync` applies whatever it holds.
    /// </summary>
    private dynamic _pendingUpdate;

    public string AppVersionStr => _updateService.CurrentVersion;

    [ObservableProperty]
    private string _updateStatusText;

    [ObservableProperty]
    private bool _isUpdateAvailable;

    /// <summary>
    /// Command that applies the update found by the most recent check; it does nothing while no
    /// check has found one.
    /// </summary>
    [RelayCommand]
    private async Task ExecuteUpdateAsync()
    {
        if (_pendingUpdate != null)
        {
            await _updateService.ApplyUpdateAsync(_pendingUpdate);
        }
    }

    private readonly IAuthService _authService;
    private readonly UserSessionService _sessionService;
    private readonly IHardwareService _hardwareService;
    private readonly IDeviceService _deviceService;
    private readonly ISystemService _systemService;
    private readonly IEsetService _esetService;
    public ObservableCollection<EsetInstaller> EsetInstallers { get; }
    
    /// <summary>
    /// Raised after a successful login and also for devices whose client short code is "COMA". If
    /// several handlers are attached, awaiting the invocation waits only for the task returned by
    /// the last one.
    /// </summary>
    public event Func<Task> LoginSuccess;

    private readonly SolidColorBrush _successColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#27AE60"));
    private readonly SolidColorBrush _dangerColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E74C3C"));
    private readonly SolidColorBrush _orangeColor = Brushes.Orange;
    private readonly SolidColorBrush _grayColor = Brushes.Gray;
    
    [ObservableProperty]
    private string _username = string.Empty;

    /// <summary>
    /// Changing this re-evaluates `LoginCommand.CanExecute`, so the login button is disabled for
    /// the duration of a login attempt.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private bool _isBusy;

    [ObservableProperty]
    private bool _isLoginVisible = true;

    [ObservableProperty]
    private string _loginErrorMessage = string.Empty;
    
    [ObservableProperty]
    private string _windowTitle = "ZentaVel";


    [ObservableProperty]
    private bool _isDeviceStatusVisible;
    
    [ObservableProperty]
    private string _deviceStatusText = "Weryfikacja...";
    
    [ObservableProperty]
    private Brush _deviceStatusDotColor = Brushes.Gray;
    
    [ObservableProperty]
    private bool _isAppContentEnabled;
    
    [ObservableProperty]
    private bool _isRegistrationVisible;
    
    [ObservableProperty]
    private string _registrationStatusText = string.Empty;
    
    [ObservableProperty]
    private bool _isRegistrationButtonEnabled;
    
    [ObservableProperty]
    private ObservableCollection<Client> _clients = new ObservableCollection<Client>();
    /// <summary>
    /// Plain list of every client from the last dictionary fetch, kept beside the bound `Clients`
    /// collection.
    /// </summary>
    public List<Client> AllClientsList { get; private set; } = new List<Client>();
    
    [ObservableProperty]
    private ObservableCollection<DeviceType> _deviceTypes = new ObservableCollection<DeviceType>();
    
    [ObservableProperty]
    private ObservableCollection<BranchLocation> _branchLocations = new ObservableCollection<BranchLocation>();
    
    [ObservableProperty]
    private Client? _selectedClient;

    [ObservableProperty]
    private DeviceType? _selectedDeviceType;

    [ObservableProperty]
    private BranchLocation? _selectedBranchLocation;
    
    [ObservableProperty]
    private string _stationNumber = "1";
    
    /// <summary>
    /// Hostname read once at construction. Registration resets the editable `Hostname` to this
    /// value, and the rename step compares against it to decide whether the computer must be
    /// renamed.
    /// </summary>
    private readonly string _originalHostname;

    [ObservableProperty]
    private string _hostname;
    
    [ObservableProperty]
    private bool _isHostnameEditable;
    
    [ObservableProperty]
    private string _ipaddress;
    /// <summary>
    /// Trimmed hardware ID used both to look up this device's status and as the hash sent when
    /// registering it; empty if the hardware service returns null.
    /// </summary>
    private readonly string _hardwareId;
    
    [ObservableProperty]
    private string _mirorexLicenseKey = "Weryfikacja...";

    [ObservableProperty]
    private int? _currentBranchLocationId;
    
    // Eset bindings
    [ObservableProperty]
    private EsetInstaller? _selectedEsetInstaller;

    [ObservableProperty]
    private string? _registeredClientShortCode;

    /// <summary>
    /// Dependencies are injected. The constructor reads the machine identity, starts the update
    /// timer and launches the first device check.
    /// </summary>
    public MainViewModel(
        IAuthService authService,
        UserSessionService sessionService,
        IHardwareService hardwareService,
        IDeviceService deviceService,
        ISystemService systemService,
        IUpdateService updateService,
        IEsetService esetService)
    {
        _authService = authService;
        _sessionService = sessionService;
        _hardwareService = hardwareService;
        _deviceService = deviceService;
        _systemService = systemService;
        _updateService = updateService;
        _esetService = esetService;
        
        // Each value is trimmed and null becomes an empty string. Writing the backing fields
        // directly sets `Hostname` and `Ipaddress` without raising change notifications or the
        // hostname change hooks.
        _hardwareId = _hardwareService.GetHardwareId()?.Trim() ?? string.Empty;
        _hostname = _hardwareService.GetHostname()?.Trim() ?? string.Empty;
        _ipaddress = _hardwareService.GetIpAddress()?.Trim() ?? string.Empty;
        _originalHostname = _hostname;
        
        UpdateStatusText = "Wersja: " + _updateService.CurrentVersion;

        // Okresowe sprawdzanie aktualizacji w tle (co 30 sekund)
        _updateTimer = new System.Windows.Threading.DispatcherTimer();
        // The timer is a `DispatcherTimer`, so each tick runs on the UI thread. Background checks
        // only update the status flags and never show the prompt.
        _updateTimer.Interval = TimeSpan.FromSeconds(30);
        _updateTimer.Tick += async (s, e) => await CheckForUpdatesBackgroundAsync();
        _updateTimer.Start();

        EsetInstallers = new ObservableCollection<EsetInstaller>();

        // Called without awaiting, so the constructor returns while the check runs. At this point
        // the login panel is still visible, so an unregistered device only gets the "log in to
        // register" text.
        CheckDeviceStatusAsync();
    }

    /// <summary>
    /// Login command. It can run only while `IsBusy` is false.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanLogin))]
    private async Task LoginAsync(object parameter)
    {
        // The view passes its `PasswordBox` as the command parameter, and the password is read
        // from it here. Any other parameter makes the command return silently.
        if (parameter is not System.Windows.Controls.PasswordBox passwordBox)
            return;

        var password = passwordBox.Password;
        
        // Blank or whitespace-only input is rejected before `IsBusy` is set, so the service is not
        // called.
        if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(password))
        {
            LoginErrorMessage = "Wprowadź nazwę użytkownika i hasło.";
            return;
        }

        IsBusy = true;
        LoginErrorMessage = string.Empty;

        try
        {
            var result = await _authService.LoginWithCredentialsAsync(Username, password);

            if (result.Success)
            {
                // The session takes the user name returned by the server and falls back to the
                // typed name when the server returns none.
                _sessionService.StartSession(result.UserName ?? Username, result.Token);
                WindowTitle = "ZentaVel - Zalogowano: " + result.UserName;
                
                // Hiding the login panel before the device check matters. `CheckDeviceStatusAsync`
                // opens the registration form and shows error dialogs only when the login panel is
                // hidden.
                IsLoginVisible = false;
                if (LoginSuccess != null) 
                    await LoginSuccess();
                
                // Check status AFTER successful login
                await CheckDeviceStatusAsync();
            }
            else
            {
                LoginErrorMessage = result.Error ?? "Błąd logowania.";
                passwordBox.Password = string.Empty;
                passwordBox.Focus();
            }
        }
        catch (Exception ex)
        {
            LoginErrorMessage = "Wystąpił nieoczekiwany błąd: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    private bool CanLogin(object parameter)
    {
        return !IsBusy;
    }

    /// <summary>
    /// Decides what the window shows. An inactive device locks the content. A registered, active
    /// device unlocks it and loads its license key and ESET installers, refreshes its server record
    /// and checks for updates. An unknown device opens registration, but only once the login panel
    /// is hidden.
    /// </summary>
    private async Task CheckDeviceStatusAsync()
    {
        IsDeviceStatusVisible = true;
        DeviceStatusDotColor = _grayColor;
        DeviceStatusText = "Weryfikacja urządzenia...";

        try
        {
            // A null result means this hardware ID is not registered. Exceptions from the call go
            // to the "connection error" branch below.
            var device = await _deviceService.GetDeviceStatusAsync(_hardwareId);

            if (device != null)
            {
                // A blocked device returns early with content disabled. It never reaches the
                // license, ESET or update steps.
                if (!device.IsActive)
                {
                    DeviceStatusDotColor = _dangerColor;
                    DeviceStatusText = "Urządzenie zablokowane - skontaktuj się z administratorem.";
                    IsAppContentEnabled = false;
                    return;
                }

                // Devices of the client with short code "COMA" skip the login form. The client
                // name is used as the user name only if none was typed, and `LoginSuccess` is
                // raised just as after a real login.
                if (device.Client?.ShortCode == "COMA")
                {
                    IsLoginVisible = false;
                    if (string.IsNullOrEmpty(Username))
                        Username = device.Client.Name;
                    WindowTitle = "ZentaVel - " + device.Client.Name;
                    if (LoginSuccess != null)
                        await LoginSuccess();
                }

                DeviceStatusDotColor = _successColor;
                // Missing related records fall back to default labels. For example, a device with
                // no branch and no type shows "PC - {client} - Centrala".
                var clientName = device.Client?.Name ?? "Nieznany";
                var branchName = device.BranchLocation?.Name ?? "Centrala";
                var typeName = device.DeviceType?.Description ?? "PC"; 
                DeviceStatusText = $"{typeName} - {clientName} - {branchName}";
                
                IsRegistrationVisible = false;
                IsAppContentEnabled = true;
                
                // `BranchLocationId` is nullable. A null value makes the `> 0` test false, so
                // `.Value` below is read only when a positive ID exists.
                CurrentBranchLocationId = device.BranchLocationId;
                
                if (device.BranchLocationId > 0)
                {
                    MirorexLicenseKey = "Pobieranie...";
                    var licenseKey = await _deviceService.GetMirorexLicenseAsync(device.BranchLocationId.Value);
                    MirorexLicenseKey = string.IsNullOrEmpty(licenseKey) ? "Brak przypisanej licencji" : licenseKey;
                }
                else
                {
                    MirorexLicenseKey = "Brak przypisanego oddziału";
                }

                // Eset
                if (device.Client != null && !string.IsNullOrEmpty(device.Client.ShortCode))
                {
                    // The client short code selects which ESET installers are offered. Devices
                    // without a client or short code keep the current list.
                    await LoadEsetForRegisteredClient(device.Client.ShortCode);
                }

                // Automatyczne odświeżanie parametrów sprzętowych przy starcie
                UpdateDeviceDataOnStartup(device);
                // Runs the dialog-showing variant and is not awaited, so the device check returns
                // without waiting for the update prompt. `UpdateDeviceDataOnStartup` above is also
                // left running.
                CheckForUpdatesAsync();
            }
            else
            {
                // The registration form opens only after login has hidden the login panel. Before
                // that the user is only told to log in.
                if (!IsLoginVisible)
                {
                    DeviceStatusDotColor = _orangeColor;
                    DeviceStatusText = "Wymagana rejestracja";
                    await OpenRegistrationFormAsync();
                }
                else
                {
                    DeviceStatusText = "Zaloguj się aby zarejestrować";
                }
            }
        }
        catch (Exception ex)
        {
            DeviceStatusDotColor = _dangerColor;
            DeviceStatusText = "Błąd połączenia";
            // Error dialogs appear only once the login panel is hidden; before login the failure
            // shows only in the status text and dot.
            if (!IsLoginVisible)
            {
                System.Windows.MessageBox.Show("Nie można zweryfikować urządzenia: " + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Sends the device's stored fields back unchanged, together with the current app version, the
    /// current IP address, the local time as last-seen, and an active flag. Any failure is
    /// swallowed, so this step cannot interrupt the device check.
    /// </summary>
    private async Task UpdateDeviceDataOnStartup(RegisteredDevice device)
    {
        try
        {
            var dto = new UpdateRegisteredDeviceDto
            {
                ClientId = device.ClientId,
                DeviceTypeId = device.DeviceTypeId,
                BranchLocationId = device.BranchLocationId,
                ComputerName = device.ComputerName,
                StationNumber = device.StationNumber,
                AppVersion = _updateService.CurrentVersion,
                IpAddress = _hardwareService.GetIpAddress(),
                LastSeenAt = DateTime.Now,
                IsActive = true,
                IsApproved = device.IsApproved
            };
            await _deviceService.UpdateDeviceAsync(device.Id, dto);
        }
        catch (Exception)
        {
            // Ignorujemy błąd cichutko, nie przerywamy startu apki
        }
    }

    /// <summary>
    /// Shows the registration panel and loads the client and device-type lists. The register button
    /// stays disabled until both loads succeed; on failure it remains disabled and only the status
    /// text changes.
    /// </summary>
    private async Task OpenRegistrationFormAsync()
    {
        IsRegistrationVisible = true;
        // Any earlier edit to the hostname is discarded each time the form opens.
        Hostname = _originalHostname;
        RegistrationStatusText = "Pobieranie danych słownikowych...";
        IsRegistrationButtonEnabled = false;

        try
        {
            // The two fetches run one after the other, and nothing is assigned unless both
            // succeed.
            var fetchedClients = await _deviceService.GetClientsAsync();
            var fetchedDeviceTypes = await _deviceService.GetDeviceTypesAsync();
            
            AllClientsList = fetchedClients;
            Clients = new ObservableCollection<Client>(fetchedClients);
            DeviceTypes = new ObservableCollection<DeviceType>(fetchedDeviceTypes);
            RegistrationStatusText = "";
            IsRegistrationButtonEnabled = true;
        }
        catch (Exception)
        {
            RegistrationStatusText = "Błąd pobierania słowników.";
        }
    }

    /// <summary>
    /// Validates the form, optionally renames the computer, then registers the device. On success
    /// the panel is hidden and the device check runs again, which unlocks the content when the
    /// server reports the device active.
    /// </summary>
    [RelayCommand]
    private async Task RegisterDeviceAsync()
    {
        if (SelectedClient == null || SelectedDeviceType == null)
        {
            RegistrationStatusText = "Uzupełnij wszystkie wymagane pola.";
            return;
        }

        // Jeśli zmienił się hostname, spróbuj go zmienić w systemie
        if (IsHostnameEditable && Hostname != _originalHostname)
        {
            // The same 15-character limit is applied when the hostname is generated in
            // `OnIsHostnameEditableChanged`.
            string newHostname = Hostname.Trim();
            if (string.IsNullOrWhiteSpace(newHostname) || newHostname.Length > 15)
            {
                MessageBox.Show("Nowa nazwa jest nieprawidłowa (max 15 znaków).", "Błąd", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A failed or cancelled rename stops registration before the button is disabled, so
            // the form stays usable.
            bool wasChanged = _systemService.ChangeComputerName(newHostname);
            if (!wasChanged)
            {
                MessageBox.Show("Zmiana nazwy komputera została anulowana lub wystąpił błąd. Rejestracja przerwana.", "Anulowano", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }

        IsRegistrationButtonEnabled = false;
        RegistrationStatusText = "Rejestrowanie...";

        // `BranchLocationId` may be null when no branch is chosen. A station number that does not
        // parse as an integer is sent as 1, so "abc" becomes 1.
        var dto = new RegisterDeviceDto
        {
            HardwareHash = _hardwareId,
            ComputerName = Hostname,
            ClientId = SelectedClient.Id,
            DeviceTypeId = SelectedDeviceType.Id,
            BranchLocationId = SelectedBranchLocation?.Id,
            StationNumber = int.TryParse(StationNumber, out int sNum) ? sNum : 1,
            IpAddress = _hardwareService.GetIpAddress(),
            AppVersion = _updateService.CurrentVersion
        };

        try
        {
            // The service reports business failures through the tuple and not as exceptions. Both
            // failure paths re-enable the button so the user can retry.
            var (success, error) = await _deviceService.RegisterDeviceAsync(dto);
            if (success)
            {
                IsRegistrationVisible = false;
                await CheckDeviceStatusAsync();
            }
            else
            {
                RegistrationStatusText = "Błąd rejestracji: " + error;
                IsRegistrationButtonEnabled = true;
            }
        }
        catch (Exception ex)
        {
            RegistrationStatusText = "Błąd rejestracji: " + ex.Message;
            IsRegistrationButtonEnabled = true;
        }
    }

    /// <summary>
    /// The short code is stored first, so it is set even when the service is missing or the request
    /// fails. Every exception is swallowed, which can leave the list cleared but not refilled.
    /// </summary>
    public async Task LoadEsetForRegisteredClient(string shortCode)
    {
        try
        {
            if (string.IsNullOrEmpty(shortCode)) return;
            RegisteredClientShortCode = shortCode;
            
            if (_esetService == null) return;
            // Pobiera tylko paczki ESET dla danego Klienta
            var installers = await _esetService.GetInstallersForClientAsync(shortCode, null, null);
            // The collection is cleared and refilled in place rather than replaced, so bindings to
            // `EsetInstallers` keep the same instance.
            EsetInstallers.Clear();
            if (installers != null)
            {
                foreach (var installer in installers)
                    EsetInstallers.Add(installer);
                    
                // The first installer is preselected. When the list comes back empty,
                // `SelectedEsetInstaller` keeps its previous value.
                if (EsetInstallers.Any())
                {
                    SelectedEsetInstaller = EsetInstallers.First();
                }
            }
        }
        catch (Exception) 
        {
        }
    }

    /// <summary>
    /// Command and startup variant, which shows the update prompt. The timer uses the background
    /// variant, which only sets the status flags.
    /// </summary>
    [RelayCommand]
    private async Task CheckForUpdatesAsync()
    {
        await CheckForUpdatesInternalAsync(true);
    }

    private async Task CheckForUpdatesBackgroundAsync()
    {
        await CheckForUpdatesInternalAsync(false);
    }

    /// <summary>
    /// Asks the update service for an update. A non-null result is remembered and either prompted
    /// for or flagged. A null result clears the flag and restores the version text. Exceptions are
    /// swallowed, leaving the previous status in place.
    /// </summary>
    private async Task CheckForUpdatesInternalAsync(bool isShowDialog)
    {
        try
        {
            dynamic updateInfo = await _updateService.CheckForUpdatesAsync();
            
            if (updateInfo != null)
            {
                // Stored before prompting, so a declined update can still be applied later through
                // `ExecuteUpdateCommand`.
                _pendingUpdate = updateInfo;
                if (isShowDialog)
                {
                    // The prompt is modal, so Invoke blocks until the user answers; the update it
                    // starts is awaited through the task Invoke returns.
                    await System.Windows.Application.Current.Dispatcher.Invoke(async () => 
                    {
                        var prompt = new ZentaVel.UI.Views.UpdatePromptView((string)updateInfo.TargetFullRelease.Version.ToString());
                        
                        prompt.ShowDialog();
                        
                        if (prompt.UpdateAccepted)
                        {
                            await _updateService.ApplyUpdateAsync(updateInfo);
                        }
                        else
                        {
                            IsUpdateAvailable = true;
                            UpdateStatusText = "Dostępna nowa wersja!";
                        }
                    });
                }
                else
                {
                    IsUpdateAvailable = true;
                    UpdateStatusText = "Dostępna nowa wersja!";
                }
            }
            else
            {
                IsUpdateAvailable = false;
                UpdateStatusText = "Wersja: " + _updateService.CurrentVersion;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reloads the branch list for the newly selected client; clearing the selection clears the
    /// list.
    /// </summary>
    async partial void OnSelectedClientChanged(Client? value)
    {
        if (value != null)
        {
            try
            {
                // The list is emptied first so the old client's branches are not offered while the
                // new ones load; if loading fails it stays empty. A reply that comes back after
                // another client was chosen is dropped.
                BranchLocations.Clear();
                var branches = await _deviceService.GetBranchLocationsAsync(value.Id);
                // This reference check drops a stale reply. If the user picked client A, then
                // client B, and A's branches arrive late, A's reply is ignored.
                if (value == SelectedClient)
                    BranchLocations = new ObservableCollection<BranchLocation>(branches);
            }
            catch { /* ignore */ }
        }
        else
        {
            BranchLocations.Clear();
        }
    }

    /// <summary>
    /// Turning the checkbox on warns that a rename needs elevation and builds a hostname from the
    /// current selections. Later selection changes do not rebuild it. Turning it off restores the
    /// original hostname unless that was empty.
    /// </summary>
    partial void OnIsHostnameEditableChanged(bool value)
    {
        if (value)
        {
            MessageBox.Show("Do zmiany nazwy komputera wymagane są uprawnienia administratora. Po naciśnieciu przycisku 'Zarejestruj urządzenie' aplikacja poprosi o podniesienie uprawnień.", "Wymagane podniesienie uprawnień", MessageBoxButton.OK, MessageBoxImage.Warning);

            // Missing selections yield the literal text "NULL", and only the first three
            // characters of the branch code are kept.
            string locationCode = SelectedBranchLocation?.BranchCode ?? "NULL";
            string shortLocation = locationCode.Length > 3 ? locationCode.Substring(0, 3) : locationCode;

            string devicePurpose = SelectedDeviceType?.Code ?? "NULL";
            string stationNum = StationNumber?.Trim() ?? "1";

            // Określ czy końcówka to "SRV" czy skrót typu pc/lap/ste + stacja
            string suffix;
            // The comparison ignores case, but the code is kept in its original case here and
            // uppercased with the whole name at the end.
            if (devicePurpose.ToUpper() == "SRV")
            {
                suffix = devicePurpose;
            }
            else
            {
                suffix = devicePurpose + stationNum;
            }

            // Limit 15 znaków na NetBIOS name 
            // Format: {SkrotFirmy}-{Lokalizacja}-{Sufix}
            // Długość bazowa to 1 ('-') + shortLocation.Length + 1 ('-') + suffix.Length
            int staticLength = 1 + shortLocation.Length + 1 + suffix.Length;
            // Client code length = 15 − (branch part + suffix + two dashes). For example, branch
            // "XYZ01" becomes "XYZ", and type "PC" with station "2" gives "PC2". That makes
            // 1+3+1+3 = 8, leaving 7 characters for the client code.
            int maxClientShortLength = 15 - staticLength;
            // At least one character of the client code is always kept, so a very long suffix can
            // push the name past 15 characters. `RegisterDeviceAsync` then rejects it.
            if (maxClientShortLength < 1) maxClientShortLength = 1; // Fallback just in case

            string clientShortCode = SelectedClient?.ShortCode ?? "NULL";
            string safeClientCode = clientShortCode.Length > maxClientShortLength 
                ? clientShortCode.Substring(0, maxClientShortLength) 
                : clientShortCode;

            // Continuing the example, client "ABCDEFGHIJ" is cut to "ABCDEFG", giving
            // "ABCDEFG-XYZ-PC2", exactly 15 characters.
            Hostname = $"{safeClientCode}-{shortLocation}-{suffix}".ToUpper();
        }
        else
        {
            if (!string.IsNullOrEmpty(_originalHostname))
            {
                Hostname = _originalHostname;
            }
        }
    }
}
