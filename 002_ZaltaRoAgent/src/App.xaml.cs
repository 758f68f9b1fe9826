using System.Windows;
using AppClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Logging;
using ZaltaRo.Agent.Services;
using ZaltaRo.Agent.Services.Catalog;
using ZaltaRo.Agent.ViewModels;
using ZaltaRo.Contracts.HTTP.Base;

namespace ZaltaRo.Agent;

public partial class App : Application
{
    /// <summary>The agent's host: services, view models and windows.</summary>
    public static IHost Host { get; private set; } = null!;

    /// <summary>Set when the agent really exits, so the main window closes instead of hiding.</summary>
    public static bool IsExitRequested { get; private set; }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Host = BuildHost();
        await Host.StartAsync();

        MainWindow = Host.Services.GetRequiredService<MainWindow>();
        MainWindow.Show();
    }

    protected override async void OnExit(ExitEventArgs e)
    {
        IsExitRequested = true;
        await Host.StopAsync();
        Host.Dispose();
        base.OnExit(e);
    }

    private static IHost BuildHost()
    {
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder();
        builder.Logging.ClearProviders();
        builder.Logging.AddProvider(new FileLoggerProvider(Path.Combine(AppContext.BaseDirectory, "logs")));
        var services = builder.Services;

        // One ApiClient on the agent's own HttpClient factory (Bearer and token refresh).
        services.AddSingleton<IApiUrlProvider, ApiUrlProvider>();
        services.AddSingleton<AgentHttpClientFactory>();
        services.AddSingleton<ICustomHttpClientFactory>(sp => sp.GetRequiredService<AgentHttpClientFactory>());
        services.AddSingleton(sp =>
        {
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

        // Each main window (a new one after every logout) gets its own view model and pages.
        services.AddTransient<CatalogPageViewModel>();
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

        return builder.Build();
    }
}
