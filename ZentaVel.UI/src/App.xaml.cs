/*
 * Starts the WPF application by running Velopack's startup hook, then building configuration from
 * Config/AppConfig.json in the executable's folder plus environment variables, then registering
 * services and resolving and showing the main window. ConfigureServices reads the Configuration
 * property, so it must run after the configuration has been built. Any failure while resolving or
 * showing the window is reported in a message box and the application shuts down.
 */
using System.Windows;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Services;
using ZentaVel.Core.Models;
using ZentaVel.UI.ViewModels;
using ZentaVel.UI.Views;
using System;
using ZentaVel.UI.Services;
using Velopack;

namespace ZentaVel.UI;

public partial class App : Application
{
    public IServiceProvider? ServiceProvider { get; private set; }
    public IConfiguration? Configuration { get; private set; }

    protected override void OnStartup(StartupEventArgs e)
    {
        // Runs first so Velopack can handle its install and update hooks before any configuration
        // or window is created.
        VelopackApp.Build().Run();
        
        // The JSON file is required, so a missing file makes Build throw; that happens outside the
        // try block below. Environment variables are added later, so they override JSON keys with
        // the same name.
        var builder = new ConfigurationBuilder()
            .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
            .AddJsonFile("Config/AppConfig.json", optional: false, reloadOnChange: true)
            .AddEnvironmentVariables(); 

        Configuration = builder.Build();
        
        var services = new ServiceCollection();
        ConfigureServices(services);
        
        ServiceProvider = services.BuildServiceProvider();

        try
        {
            // Resolving MainWindow builds its whole constructor dependency chain. An exception
            // from any of those constructors, including the FTP factory, lands in the catch block.
            var mainWindow = ServiceProvider.GetRequiredService<MainWindow>();
            mainWindow.Show();
        }
        catch (Exception ex)
        {
            // The inner exception's message is appended when there is one; otherwise that part is
            // left empty.
            MessageBox.Show($"Błąd startu aplikacji: {ex.Message}\n\n{ex.InnerException?.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown();
        }

        base.OnStartup(e);
    }

    private void ConfigureServices(IServiceCollection services)
    {
        // Configuration
        var config = new AppConfig();
        // Values are bound once, at registration. Later reloads of the JSON file change
        // IConfiguration but not this instance.
        Configuration?.Bind(config);
        
        services.AddSingleton(config);
        // The same AppConfig object is exposed directly and through IOptions, so both kinds of
        // consumer share one instance.
        services.AddSingleton<IOptions<AppConfig>>(Options.Create(config));
    
        // ViewModels
        services.AddSingleton<MainViewModel>();

        // Core Services
        services.AddSingleton<UserSessionService>(); 

        // Hardware Service (Singleton)
        services.AddSingleton<IHardwareService, HardwareService>();
        
        // Auth Service (Singleton)
        services.AddSingleton<IAuthService, AuthService>();
        
        // Other services
        services.AddSingleton<ISystemService, SystemService>(); 
        services.AddSingleton<IDeviceService, DeviceService>(); 
        services.AddTransient<IArchiveService, ArchiveService>(); 

        services.AddTransient<IPackageBuilder, PackageBuilder>();
        services.AddTransient<IEsetService, EsetService>();
        services.AddSingleton<IUpdateService, UpdateService>();
        
        // Configured FTP Service
        services.AddTransient<IFtpService>(provider => 
        {
            // Runs on every resolution because the service is transient. It throws when the Ftp
            // section is absent.
            var config = provider.GetRequiredService<AppConfig>().Ftp;
            
            if (config == null)
            {
                throw new InvalidOperationException("Brak konfiguracji FTP.");
            }
            
            // Source files are never deleted by services built here, because deleteSourceFile is
            // fixed to false.
            return new FtpService(
                host: config.Host, 
                user: config.User, 
                pass: config.Pass, 
                port: config.Port,
                deleteSourceFile: false, 
                connectTimeout: config.ConnectTimeout,
                readTimeout: config.ReadTimeout
            );
        });
        
        // UI
        services.AddTransient<MainWindow>();
        // Views are transient, so each resolution creates a fresh view with its own dependencies.
        services.AddTransient<DashboardView>();
        services.AddTransient<PrepareInstallationView>();
        services.AddTransient<SendArchiveView>();
        services.AddTransient<MirorexView>();
        services.AddTransient<KonfiguracjeView>();
        services.AddTransient<LicencjeView>();
        services.AddTransient<AboutView>();
    }

}
