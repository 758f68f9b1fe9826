/*
 * Opens the agent's windows, each resolved from the service container, and ties signing out to the
 * hub connection. Sign-in and registration run as modal dialogs whose result is read as a bool,
 * while the main window is shown without blocking. LogoutAndShowLoginAsync runs hub stop,
 * sign-out, the sign-in dialog and hub start in that order.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using ZaltaRo.Agent.Services.Auth;
using ZaltaRo.Agent.Services.Hub;

namespace ZaltaRo.Agent.Services.Navigation
{
    /// <summary>The agent's windows: sign-in, registration and the main window.</summary>
    public sealed class NavigationService : INavigationService
    {
        private readonly IServiceProvider _services;
        private readonly IAuthService _authService;
        private readonly IAgentHubConnection _hub;

        public NavigationService(IServiceProvider services, IAuthService authService, IAgentHubConnection hub)
        {
            _services = services;
            _authService = authService;
            _hub = hub;
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, so a dialog that ends with false or null counts as
        /// not signed in.
        /// </summary>
        public Task<bool> ShowLoginAsync() =>
            Task.FromResult(_services.GetRequiredService<LoginWindow>().ShowDialog() == true);

        public void ShowMainWindow()
        {
            var window = _services.GetRequiredService<MainWindow>();
            // As the application's main window, it becomes the owner of notification boxes once it
            // is visible.
            Application.Current.MainWindow = window;
            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Leaves the hub and signs out, then asks to sign in again (and joins the hub again); the
        /// agent exits when that is cancelled.
        /// </summary>
        public async Task<bool> LogoutAndShowLoginAsync()
        {
            await _hub.StopAsync();
            await _authService.LogoutAsync();
            if (await ShowLoginAsync())
            {
                await _hub.StartAsync();
                return true;
            }
            Application.Current.Shutdown();
            return false;
        }

        public bool ShowRegister(object? owner = null)
        {
            var window = _services.GetRequiredService<RegisterWindow>();
            if (owner is Window ownerWindow) window.Owner = ownerWindow;
            // Both must hold: a dialog closed with true but without a completed registration still
            // gives false.
            return window.ShowDialog() == true && window.RegistrationSuccess;
        }
    }
}
