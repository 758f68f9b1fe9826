/*
 * Backs a profile page that loads the current user's details into bindable text properties,
 * creates an API key and hands it to the user, and logs out. Load starts the profile fetch without
 * awaiting it, so the outcome reaches the view only through IsUserLoading, IsUserError and
 * UserLoadError. Key creation has its own loading and error properties, separate from the profile
 * ones. After a successful logout, the page runs the callback the host assigned to
 * OnLogoutCompleted.
 */
using System.Windows;
using App.Resources;
using AppClient;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZaltaRo.Agent.Services.Navigation;
using ZaltaRo.Agent.Services.Notification;
using ZaltaRo.Contracts.Dtos;

namespace ZaltaRo.Agent.ViewModels;

public partial class ProfilePageViewModel : ObservableObject, ILoadablePage
{
    private readonly IUsersClient _usersClient;
    private readonly IUserKeysClient _userKeysClient;
    private readonly INavigationService _navigationService;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Runs only after a logout that returned true; when null, nothing runs.
    /// </summary>
    private Action? _onLogoutCompleted;

    [ObservableProperty] private string _userEmail = string.Empty;
    [ObservableProperty] private string _userFullName = string.Empty;
    [ObservableProperty] private string _userRole = string.Empty;
    [ObservableProperty] private string _userDepartment = string.Empty;
    [ObservableProperty] private string _userPosition = string.Empty;
    [ObservableProperty] private bool _isUserLoading = true;
    [ObservableProperty] private bool _isUserError;
    [ObservableProperty] private string _userLoadError = string.Empty;
    [ObservableProperty] private bool _isApiKeyLoading;
    [ObservableProperty] private string _apiKeyError = string.Empty;

    public ProfilePageViewModel(
        IUsersClient usersClient,
        IUserKeysClient userKeysClient,
        INavigationService navigationService,
        INotificationService notificationService)
    {
        _usersClient = usersClient;
        _userKeysClient = userKeysClient;
        _navigationService = navigationService;
        _notificationService = notificationService;
    }

    public Action? OnLogoutCompleted { get => _onLogoutCompleted; set => _onLogoutCompleted = value; }

    [RelayCommand]
    private async Task CreateApiKey()
    {
        IsApiKeyLoading = true;
        // Clears the message from an earlier attempt so a stale error is not shown during a retry.
        ApiKeyError = string.Empty;
        try
        {
            var result = await _userKeysClient.Create(new CreateUserApiKeyRequest
            {
                Name = StringTable.GetString474(),
                Permissions = Array.Empty<string>()
            });

            var apiKey = result?.ApiKey;
            // A null result and a missing or empty key both end here; the finally block still
            // clears IsApiKeyLoading.
            if (string.IsNullOrEmpty(apiKey))
            {
                _notificationService.ShowError(StringTable.GetString475());
                return;
            }

            // The inner try keeps a clipboard failure out of the outer catch, so a key that was
            // already created is shown in a message box instead of being reported as an error.
            try
            {
                Clipboard.SetText(apiKey);
                _notificationService.ShowSuccess(StringTable.GetString476());
            }
            catch
            {
                MessageBox.Show($"{StringTable.GetString477()}{apiKey}", StringTable.GetString478(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            // Only failures from the request itself or the notifications reach here, and the
            // message is kept in ApiKeyError for the view.
            ApiKeyError = ex.Message;
            _notificationService.ShowError($"{StringTable.GetString479()}{ex.Message}");
        }
        finally
        {
            IsApiKeyLoading = false;
        }
    }

    public void Load()
    {
        // The task is discarded, so Load returns at once and the fetch finishes later.
        _ = LoadProfileAsync();
    }

    private async Task LoadProfileAsync()
    {
        IsUserLoading = true;
        IsUserError = false;
        UserLoadError = string.Empty;

        try
        {
            var user = await _usersClient.GetCurrentUser();
            IsUserLoading = false;
            UserEmail = user?.Email ?? StringTable.GetString160();
            // Unlike the other fields, this one has no fallback, so a null user gives only the
            // prefix text.
            UserFullName = $"{StringTable.GetString480()}{user?.FullName}";
            UserRole = user != null ? $"{StringTable.GetString481()}{user.Role}" : StringTable.GetString160();
            // A null user, or a null or empty department, shows the same fallback string that
            // email and role use.
            UserDepartment = !string.IsNullOrEmpty(user?.Department)
                ? $"{StringTable.GetString482()}{user!.Department}"
                : StringTable.GetString160();
            UserPosition = !string.IsNullOrEmpty(user?.Position)
                ? $"{StringTable.GetString483()}{user!.Position}"
                : StringTable.GetString160();
        }
        catch
        {
            // Any exception lands here, and fields filled by an earlier load keep their values.
            IsUserLoading = false;
            IsUserError = true;
            UserLoadError = StringTable.GetString484();
        }
    }

    [RelayCommand]
    private async Task Logout()
    {
        if (await _navigationService.LogoutAndShowLoginAsync())
            _onLogoutCompleted?.Invoke();
    }
}
