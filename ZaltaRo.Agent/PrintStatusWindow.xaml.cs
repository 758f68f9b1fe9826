/*
 * Shows the shared print session state, and the window cannot be closed while a print is in
 * progress.
 */
using System.ComponentModel;
using System.Windows;
using ZaltaRo.Agent.Services.Plotter;

namespace ZaltaRo.Agent;

public partial class PrintStatusWindow : Window
{
    private readonly IPrintSessionStateService _printSessionState;

    public PrintStatusWindow(IPrintSessionStateService printSessionState)
    {
        InitializeComponent();
        _printSessionState = printSessionState;
        DataContext = _printSessionState;
        Owner = Application.Current.MainWindow;
        Closing += OnClosing;
    }

    /// <summary>
    /// A close attempt during printing is cancelled and the window is brought forward. Once
    /// printing has stopped, closing resets the session state to idle.
    /// </summary>
    private void OnClosing(object? sender, CancelEventArgs e)
    {
        if (_printSessionState.IsPrinting)
        {
            e.Cancel = true;
            Activate();
            return;
        }

        _printSessionState.ResetToIdle();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        if (_printSessionState.IsPrinting)
        {
            return;
        }

        Close();
    }
}
