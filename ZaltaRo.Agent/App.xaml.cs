/*
 * Starts the WPF agent: builds a generic host with file-only logging and singleton services,
 * starts it, then gates the main window behind a server check. If the server can't be reached, a
 * retry dialog is offered; if the agent isn't signed in and registered, login and registration
 * windows are shown, and cancelling any of these shuts the app down. After the gate, the saved
 * Bluetooth device is loaded, the main window and tray icon appear, and the hub connection starts.
 * On exit, the hub and host are stopped synchronously before WPF ends the process.
 */
using System.Windows;
using AppClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Logging;
using ZaltaRo.Agent.Services.AgentCommands;
using ZaltaRo.Agent.Services.AgentCommands.Handlers;
using ZaltaRo.Agent.Services.Hub;
using ZaltaRo.Agent.Services;
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Agent.Services.Auth;
using ZaltaRo.Agent.Services.Bluetooth;
using ZaltaRo.Agent.Services.Catalog;
using ZaltaRo.Agent.Services.Navigation;
using ZaltaRo.Agent.Services.Notification;
using ZaltaRo.Agent.Services.Plotter;
using ZaltaRo.Agent.ViewModels;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.HTTP.Models;

namespace ZaltaRo.Agent;

public partial class App : Application
{
    /// <summary>The agent's host: services, view models and windows.</summary>
    public static IHost Host { get; private set; } = null!;

    /// <summary>Set when the agent really exits, so the main window closes instead of hiding.</summary>
    public static bool IsExitRequested { get; private set; }

    /// <summary>The notify-area icon that shows the hidden main window again or exits the agent.</summary>
    private System.Windows.Forms.NotifyIcon? _notifyIcon;

    /// <summary>
    /// Host has to be assigned and started before anything is resolved, because CheckServerAsync
    /// reads the static Host.Services.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Host = BuildHost();
        await Host.StartAsync();
        var services = Host.Services;
        var navigation = services.GetRequiredService<INavigationService>();

        // The server must answer first; while it cannot be reached the agent offers retry or quit.
        var (signedInAndRegistered, reachable) = await CheckServerAsync();
        // The unavailable window gets CheckServerAsync as its retry callback; any result other
        // than true ends the app.
        if (!reachable)
        {
            var unavailable = new ServerUnavailableWindow(CheckServerAsync);
            if (unavailable.ShowDialog() != true)
            {
                Shutdown();
                return;
            }
            // The dialog's last successful check replaces the first result.
            signedInAndRegistered = unavailable.HasValidBearer;
        }

        if (!signedInAndRegistered)
        {
            // The login window is shown only when no bearer is stored; a cancelled login quits.
            if (!await services.GetRequiredService<IAuthService>().HasCurrentBearerAsync() && !await navigation.ShowLoginAsync())
            {
                Shutdown();
                return;
            }
            // The server is asked again after login; registration is shown only if GetMe still
            // returns no agent, and closing it unregistered quits.
            if (!(await CheckServerAsync()).ok && !navigation.ShowRegister())
            {
                Shutdown();
                return;
            }
        }

        // The saved device is loaded before the main window, so the pages see it when they are
        // first built.
        await services.GetRequiredService<IBluetoothDeviceService>().LoadSavedDeviceAsync();
        navigation.ShowMainWindow();
        _notifyIcon = CreateNotifyIcon();
        // The hub connection starts last, once the main window and tray icon exist.
        await services.GetRequiredService<IAgentHubConnection>().StartAsync();
    }

    /// <summary>
    /// Asks the server for this installation's agent: ok when it answers with it (signed in and
    /// registered), reachable when the server answered at all.
    /// </summary>
    private static async Task<(bool ok, bool reachable)> CheckServerAsync()
    {
        var api = Host.Services.GetRequiredService<ApiClient>();
        var appInstanceId = await Host.Services.GetRequiredService<ISecureTokenStorage>().GetOrCreateAppInstanceIdAsync();
        int? statusCode = null;
        // ??= keeps the status of the first error raised during this call; later errors don't
        // overwrite it.
        void OnError(object? sender, ErrorClientEventArgs e) => statusCode ??= e.StatusCode;
        api.OnError += OnError;
        try
        {
            // Example: a 401 gives me null and statusCode 401, so the result is (false, true),
            // after a logout. If no error event set a status and me is null, the result is (false,
            // false), which counts as unreachable.
            var me = await Host.Services.GetRequiredService<IAgentClient>().GetMe(appInstanceId);
            // A refused token (e.g. after a server restart) signs out, so the login shows instead of the registration.
            if (statusCode == 401)
                await Host.Services.GetRequiredService<IAuthService>().LogoutAsync();
            return (me != null, me != null || statusCode != null);
        }
        finally
        {
            // ApiClient is a singleton, so the handler is removed after each check; otherwise
            // every retry would add another handler.
            api.OnError -= OnError;
        }
    }

    private System.Windows.Forms.NotifyIcon CreateNotifyIcon()
    {
        var menu = new System.Windows.Forms.ContextMenuStrip();
        menu.Items.Add("Открыть", null, (_, _) =>
        {
            // The main window may be hidden rather than closed, so it is shown and brought to the
            // front.
            MainWindow?.Show();
            MainWindow?.Activate();
        });
        menu.Items.Add("Выход", null, (_, _) =>
        {
            // The flag is set before Shutdown, so the main window's close really closes instead of
            // hiding.
            IsExitRequested = true;
            Shutdown();
        });
        // The icon is taken from the running executable, and Visible puts it in the notify area at
        // once.
        return new System.Windows.Forms.NotifyIcon
        {
            Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath!),
            ContextMenuStrip = menu,
            Visible = true,
        };
    }

    protected override void OnExit(ExitEventArgs e)
    {
        IsExitRequested = true;
        // Disposing the NotifyIcon takes it out of the notify area before the process ends.
        _notifyIcon?.Dispose();
        // WPF ends the process once OnExit returns, so the clean-up is waited for here, off the UI
        // thread so that its awaits do not need the blocked dispatcher.
        Task.Run(async () =>
        {
            // The hub connection comes from the host's services, so it is stopped before the host
            // is stopped and disposed.
            await Host.Services.GetRequiredService<IAgentHubConnection>().StopAsync();
            await Host.StopAsync();
            Host.Dispose();
        }).GetAwaiter().GetResult();
        base.OnExit(e);
    }

    private static IHost BuildHost()
    {
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder();
        // Other logging providers are cleared, so log lines go only to files in the logs folder
        // next to the executable.
        builder.Logging.ClearProviders();
        builder.Logging.AddProvider(new FileLoggerProvider(Path.Combine(AppContext.BaseDirectory, "logs")));
        var services = builder.Services;

        // One ApiClient on the agent's own HttpClient factory (Bearer and token refresh).
        services.AddSingleton<IApiUrlProvider, ApiUrlProvider>();
        services.AddSingleton<AgentHttpClientFactory>();
        // The interface forwards to the one registered AgentHttpClientFactory, so both lookups
        // share a single instance.
        services.AddSingleton<ICustomHttpClientFactory>(sp => sp.GetRequiredService<AgentHttpClientFactory>());
        services.AddSingleton(sp =>
        {
            // ApiClient is built by hand so its base URL can be set from IApiUrlProvider before
            // first use.
            var client = new ApiClient(sp.GetRequiredService<ICustomHttpClientFactory>());
            client.SetBaseUrl(sp.GetRequiredService<IApiUrlProvider>().BaseUrl);
            return client;
        });
        services.AddSingleton<IAuthClient, AuthClient>();
        services.AddSingleton<IUsersClient, UsersClient>();
        services.AddSingleton<IUserKeysClient, UserKeysClient>();
        services.AddSingleton<IAgentClient, AgentClient>();
        services.AddSingleton<ILecaloCategoriesClient, LecaloCategoriesClient>();
        services.AddSingleton<ILecaloBrandsClient, LecaloBrandsClient>();
        services.AddSingleton<ILecaloModelsClient, LecaloModelsClient>();
        services.AddSingleton<ILecaloMembranesClient, LecaloMembranesClient>();
        services.AddSingleton<ILecaloMembraneFilesClient, LecaloMembraneFilesClient>();
        services.AddSingleton<ILecaloMaterialsClient, LecaloMaterialsClient>();

        services.AddSingleton<ICatalogPreferencesService, CatalogPreferencesService>();
        services.AddSingleton<ISecureTokenStorage, SecureTokenStorage>();
        services.AddSingleton<IAuthService, AuthService>();
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddSingleton<IApplicationStatusService, ApplicationStatusService>();
        services.AddSingleton<IPrintSessionStateService, PrintSessionStateService>();
        services.AddSingleton<IBluetoothSettingsService, BluetoothSettingsService>();
        services.AddSingleton<IBluetoothDeviceService, BluetoothDeviceService>();
        services.AddSingleton<IPlotterPrintService, PlotterPrintService>();
        services.AddSingleton<IPlotterPrintStatusStore, PlotterPrintStatusStore>();
        services.AddSingleton<IPlotterPrintOrchestrator, PlotterPrintOrchestrator>();

        // Remote commands from the server's agent hub.
        services.AddSingleton<IAgentCommandHandler, PingCommandHandler>();
        // All handlers are registered under the same interface, so resolving
        // IEnumerable<IAgentCommandHandler> yields all four.
        services.AddSingleton<IAgentCommandHandler, ShowMessageCommandHandler>();
        services.AddSingleton<IAgentCommandHandler, GetApplicationStatusCommandHandler>();
        services.AddSingleton<IAgentCommandHandler, PrintLecaloFileCommandHandler>();
        services.AddSingleton<IAgentCommandDispatcher, AgentCommandDispatcher>();
        services.AddSingleton<IAgentHubConnection, AgentHubConnection>();

        // Each main window (a new one after every logout) gets its own view model and pages.
        services.AddTransient<CatalogPageViewModel>();
        // Transient registration gives each resolve a new instance, which a new main window needs
        // after logout.
        services.AddTransient<MembranePrintPageViewModel>();
        services.AddTransient<PrintPageViewModel>();
        services.AddTransient<BluetoothPageViewModel>();
        services.AddTransient<PlotterDebugPageViewModel>();
        services.AddTransient<ProfilePageViewModel>();
        services.AddTransient<MainWindowViewModel>();
        services.AddTransient<RegisterWindowViewModel>();
        services.AddTransient<MainWindow>();
        services.AddTransient<RegisterWindow>();
        services.AddTransient<PrintStatusWindow>();
        services.AddTransient<LoginWindow>();

        return builder.Build();
    }
}
