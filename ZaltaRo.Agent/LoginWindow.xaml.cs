/*
 * Login dialog: the sign-in button passes the trimmed email and the password to IAuthService.
 * Success closes the dialog with true; any exception shows its message.
 */
using System.Windows;
using ZaltaRo.Agent.Services.Auth;

namespace ZaltaRo.Agent;

/// <summary>Email and password, signed in through IAuthService; DialogResult is true once signed in.</summary>
public partial class LoginWindow : Window
{
    private readonly IAuthService _authService;

    public LoginWindow(IAuthService authService)
    {
        InitializeComponent();
        _authService = authService;
        Loaded += (_, _) => EmailTextBox.Focus();
    }

    private async void SignInButton_Click(object sender, RoutedEventArgs e)
    {
        // The button stays disabled until LoginAsync finishes, so a second click can't start
        // another sign-in.
        SignInButton.IsEnabled = false;
        ErrorTextBlock.Text = string.Empty;
        try
        {
            await _authService.LoginAsync(EmailTextBox.Text.Trim(), PasswordBox.Password);
            // Setting DialogResult closes the modal window and returns true to ShowDialog.
            DialogResult = true;
        }
        catch (Exception ex)
        {
            ErrorTextBlock.Text = ex.Message;
        }
        finally
        {
            SignInButton.IsEnabled = true;
        }
    }
}
