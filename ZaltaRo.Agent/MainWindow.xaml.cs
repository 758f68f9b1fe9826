/*
 * Shows the main view and ties its view model to the window's load, unload and close events.
 * Closing only hides the window unless an exit was requested or another window has become the
 * application's main window.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using ZaltaRo.Agent.Infrastructure;
using ZaltaRo.Agent.ViewModels;

namespace ZaltaRo.Agent;

public partial class MainWindow : Window
{
    public MainWindow(MainWindowViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;

        viewModel.Initialize(new WpfDispatcher(Dispatcher));
        // After logout, a new window is resolved and made the main window before this one closes,
        // so the Closing check below lets this instance close.
        viewModel.OnLogoutCompleted += () =>
        {
            var mainWindow = App.Host.Services.GetRequiredService<MainWindow>();
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
            mainWindow.Activate();
            Close();
        };

        Loaded += (_, _) => viewModel.Load();
        Unloaded += (_, _) => viewModel.Unload();
        Closing += (_, e) =>
        {
            if (App.IsExitRequested)
            {
                return;
            }

            if (!ReferenceEquals(Application.Current.MainWindow, this))
            {
                return;
            }

            // Cancelling and hiding keeps this window and its view model alive.
            e.Cancel = true;
            Hide();
        };
    }

    public MainWindow()
        : this(App.Host.Services.GetRequiredService<MainWindowViewModel>())
    {
    }
}
