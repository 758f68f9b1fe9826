/*
 * Dialog wrapper for registration that binds the injected view model as its DataContext and closes
 * itself when the view model raises OnRequestClose with a success flag.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using ZaltaRo.Agent.ViewModels;

namespace ZaltaRo.Agent
{
    public partial class RegisterWindow : Window
    {
        public RegisterWindow(RegisterWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.OnRequestClose += OnCloseRequested;
        }

        // Parameterless ctor — resolves RegisterWindowViewModel from DI
        public RegisterWindow()
            : this(App.Host.Services.GetRequiredService<RegisterWindowViewModel>())
        {
        }

        public bool RegistrationSuccess { get; private set; }

        private void OnCloseRequested(bool success)
        {
            RegistrationSuccess = success;
            // Setting DialogResult ends ShowDialog with the same flag, and RegistrationSuccess
            // keeps it readable after the window closes.
            DialogResult = success;
            Close();
        }
    }
}
