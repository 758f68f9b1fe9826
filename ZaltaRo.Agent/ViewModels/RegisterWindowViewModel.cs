/*
 * Collects a display name and a location, then registers this installation through the agent
 * client. The constructor starts loading the saved name and the location list without awaiting
 * them. RegisterAsync sends the request with the app instance id from token storage. On success it
 * saves the name and closes with true. On a failed result it joins the returned errors into
 * ErrorText. Cancel closes with false.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using AppClient;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZaltaRo.Agent.Services;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Requests;

namespace ZaltaRo.Agent.ViewModels;

/// <summary>Registers this installation as an agent of the signed-in user.</summary>
public partial class RegisterWindowViewModel : ObservableObject
{
    private readonly IAgentClient _agentClient;
    private readonly ISecureTokenStorage _tokenStorage;

    [ObservableProperty] private string _installationName = Environment.MachineName;
    [ObservableProperty] private LocationDto? _selectedLocation;
    [ObservableProperty] private string _errorText = string.Empty;
    /// <summary>
    /// Notifying RegisterCommand disables it while a request runs, so it cannot be sent twice at
    /// once.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(RegisterCommand))] private bool _isBusy;

    public RegisterWindowViewModel(IAgentClient agentClient, ISecureTokenStorage tokenStorage)
    {
        _agentClient = agentClient;
        _tokenStorage = tokenStorage;
        // Runs in the background, so Locations may still be empty when the window first shows.
        _ = LoadAsync();
    }

    /// <summary>Raised with true after a successful registration, false when cancelled.</summary>
    public event Action<bool>? OnRequestClose;

    public ObservableCollection<LocationDto> Locations { get; } = new();

    private async Task LoadAsync()
    {
        // Only a non-empty saved name replaces the machine name.
        if (await _tokenStorage.GetInstallationNameAsync() is { Length: > 0 } saved)
            InstallationName = saved;
        var locations = await _agentClient.GetLocations();
        foreach (var location in locations?.Value ?? [])
            Locations.Add(location);
        // Prefers the default location, then the first one; with no locations this is null and the
        // request carries no LocationId.
        SelectedLocation = Locations.FirstOrDefault(l => l.IsDefault) ?? Locations.FirstOrDefault();
    }

    [RelayCommand(CanExecute = nameof(CanRegister))]
    private async Task RegisterAsync()
    {
        IsBusy = true;
        ErrorText = string.Empty;
        try
        {
            // A blank name is sent as the machine name, but the trimmed, possibly empty, text is
            // what gets saved. An empty saved name is ignored on the next load, so that load shows
            // the machine name again.
            var name = InstallationName.Trim();
            var result = await _agentClient.Register(new RegisterDesktopRequest
            {
                AppInstanceId = await _tokenStorage.GetOrCreateAppInstanceIdAsync(),
                MachineName = Environment.MachineName,
                DisplayName = name.Length > 0 ? name : Environment.MachineName,
                AppVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty,
                LocationId = SelectedLocation?.Id,
            });
            if (result is { Succeeded: true })
            {
                await _tokenStorage.SetInstallationNameAsync(name);
                OnRequestClose?.Invoke(true);
                return;
            }
            // A null result or one without errors leaves ErrorText empty; an exception from
            // Register passes up after IsBusy is reset.
            ErrorText = string.Join(Environment.NewLine, result?.Errors ?? []);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanRegister() => !IsBusy;

    [RelayCommand]
    private void Cancel() => OnRequestClose?.Invoke(false);
}
