/*
 * Runs a Bluetooth plotter page. Scanning fills a device list, deduplicated by address, from
 * service events passed through a dispatcher. Connect commands try a device and record the outcome
 * in the application status service: Ready on success, PlotterUnavailable with the error on
 * failure. Status changes then feed back into a badge that shows text and a colour resource key
 * for the saved device. Initialize must run before scan or status events can reach the UI, and
 * Load and Unload pair up to attach and detach handlers across page visits.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZaltaRo.Agent.Infrastructure;
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Agent.Services.Bluetooth;
using ZaltaRo.Contracts.Dtos;

namespace ZaltaRo.Agent.ViewModels;

public partial class BluetoothPageViewModel : ObservableObject, ILoadablePage
{
    // Internal dependencies.
    private readonly IBluetoothDeviceService _bluetoothService;
    private readonly IApplicationStatusService _applicationStatus;

    /// <summary>
    /// Set by SetReturnToMembranePrintCallback and invoked only after a successful connect; skipped
    /// when never set.
    /// </summary>
    private Action? _returnToMembranePrint;
    /// <summary>
    /// Every event handler routes its UI updates through this dispatcher; while it is null,
    /// device-found, scan-completed and status updates are silently dropped.
    /// </summary>
    private IDispatcher? _dispatcher;
    /// <summary>
    /// Non-null only while the status handler is attached; Unload clears it so Load knows to
    /// reattach.
    /// </summary>
    private INotifyPropertyChanged? _applicationStatusChanges;

    // Observable collections.
    private readonly ObservableCollection<BluetoothDeviceDto> _devices;

    // Simple scalar fields.
    [ObservableProperty] private string _selectedDeviceName = string.Empty;
    [ObservableProperty] private string _selectedDeviceAddress = string.Empty;
    [ObservableProperty] private bool _isSelectedDeviceVisible;
    [ObservableProperty] private bool _isScanning;
    [ObservableProperty] private string _deviceCountText = string.Empty;
    [ObservableProperty] private bool _canSaveDevice;
    /// <summary>
    /// These defaults match the no-saved-device state that RefreshSavedDeviceSummary sets.
    /// </summary>
    [ObservableProperty] private string _currentPlotterStatusText = "No Plotter";
    [ObservableProperty] private string _currentPlotterStatusColor = ColorResourceKeys.TextMutedBrush;
    [ObservableProperty] private bool _isConnecting;
    /// <summary>
    /// Empty except while a connect attempt is running.
    /// </summary>
    [ObservableProperty] private string _connectingDeviceAddress = string.Empty;
    /// <summary>
    /// The three LastFailed fields describe only the most recent failed attempt and are cleared
    /// when a scan or connect starts.
    /// </summary>
    [ObservableProperty] private string _lastFailedDeviceAddress = string.Empty;
    [ObservableProperty] private string _lastFailedDeviceMessage = string.Empty;
    [ObservableProperty] private bool _lastFailedDeviceIsNotPlotter;

    // Complex fields.
    [ObservableProperty] private BluetoothDeviceDto? _selectedDevice;

    public BluetoothPageViewModel(
        IBluetoothDeviceService bluetoothService,
        IApplicationStatusService applicationStatus)
    {
        _bluetoothService = bluetoothService;
        _applicationStatus = applicationStatus;

        _devices = new ObservableCollection<BluetoothDeviceDto>();

        // Load subscribes again, removing first, so each handler stays attached once.
        _bluetoothService.DeviceFound += OnDeviceFound;
        _bluetoothService.ScanCompleted += OnScanCompleted;
    }

    public void Initialize(IDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
        // If the service does not implement INotifyPropertyChanged, the badge changes only when
        // this view model refreshes it itself.
        _applicationStatusChanges = _applicationStatus as INotifyPropertyChanged;
        if (_applicationStatusChanges is not null)
        {
            _applicationStatusChanges.PropertyChanged += OnApplicationStatusPropertyChanged;
        }
    }

    public void SetReturnToMembranePrintCallback(Action callback)
    {
        _returnToMembranePrint = callback;
    }

    public void Load()
    {
        // Unload drops the scan and status handlers, so a page shown again takes them back;
        // removing first keeps one of each.
        _bluetoothService.DeviceFound -= OnDeviceFound;
        _bluetoothService.DeviceFound += OnDeviceFound;
        _bluetoothService.ScanCompleted -= OnScanCompleted;
        _bluetoothService.ScanCompleted += OnScanCompleted;
        // After Unload the status reference is null; reattaching needs the dispatcher that an
        // earlier Initialize supplied.
        if (_applicationStatusChanges is null && _dispatcher is not null)
        {
            Initialize(_dispatcher);
        }
        // Merges devices the service already knows, matched by address, so devices found while the
        // page was away appear without duplicating ones still listed.
        foreach (BluetoothDeviceDto device in _bluetoothService.Devices)
        {
            if (!Devices.Any(x => x.Address == device.Address))
            {
                Devices.Add(device);
            }
        }

        // For example, three listed devices give "Found: 3"; an empty list shows "No device
        // selected".
        DeviceCountText = Devices.Count > 0 ? $"Found: {Devices.Count}" : "No device selected";
        RefreshSavedDeviceSummary();
    }

    public void Unload()
    {
        _bluetoothService.DeviceFound -= OnDeviceFound;
        _bluetoothService.ScanCompleted -= OnScanCompleted;
        if (_applicationStatusChanges is not null)
        {
            _applicationStatusChanges.PropertyChanged -= OnApplicationStatusPropertyChanged;
        }

        // The reference is dropped so the status handler cannot be removed again; Load subscribes
        // it anew.
        _applicationStatusChanges = null;
    }

    public ObservableCollection<BluetoothDeviceDto> Devices => _devices;

    partial void OnSelectedDeviceChanged(BluetoothDeviceDto? value)
    {
        CanSaveDevice = value is not null;
    }

    [RelayCommand]
    private async Task ScanAsync()
    {
        // Checks the service's own scanning flag rather than IsScanning, so a scan already running
        // in the service also blocks this.
        if (_bluetoothService.IsScanning)
        {
            return;
        }

        IsScanning = true;
        // Clear the last connect error when starting a new scan.
        LastFailedDeviceAddress = string.Empty;
        LastFailedDeviceMessage = string.Empty;
        LastFailedDeviceIsNotPlotter = false;
        ConnectingDeviceAddress = string.Empty;
        // Clearing the list means it is refilled only by OnDeviceFound during this scan.
        Devices.Clear();
        DeviceCountText = "Scanning...";
        // IsScanning is reset in OnScanCompleted, not after this await.
        await Task.Run(() => _bluetoothService.ScanAsync());
    }

    [RelayCommand]
    private async Task SaveDeviceAsync()
    {
        if (SelectedDevice is null)
        {
            return;
        }

        await ConnectDeviceAsync(SelectedDevice);
    }

    [RelayCommand]
    private async Task ClearSelectedDeviceAsync()
    {
        // Clearing the selection also disables saving through OnSelectedDeviceChanged; the summary
        // then falls back to the no-device state.
        SelectedDevice = null;
        await _bluetoothService.ClearSavedDeviceAsync();
        _bluetoothService.SelectDevice(null);
        RefreshSavedDeviceSummary();
    }

    [RelayCommand]
    private async Task ReconnectSelectedDeviceAsync()
    {
        // Returns early so a click during a running attempt does not refresh the badge.
        if (IsConnecting)
        {
            return;
        }

        var savedDevice = _bluetoothService.SavedDevice;
        if (savedDevice is null)
        {
            return;
        }

        await ConnectDeviceAsync(savedDevice);
        // On failure the saved device is unchanged, so this refresh shows the PlotterUnavailable
        // message just set by ConnectDeviceAsync.
        UpdatePlotterStatusBadge();
    }

    [RelayCommand]
    private async Task ConnectDeviceAsync(BluetoothDeviceDto? device)
    {
        // A second call while an attempt is awaiting is ignored, not queued.
        if (device is null || IsConnecting)
        {
            return;
        }

        IsConnecting = true;
        ConnectingDeviceAddress = device.Address ?? string.Empty;
        // Clear the last connect error in case this attempt succeeds.
        LastFailedDeviceAddress = string.Empty;
        LastFailedDeviceMessage = string.Empty;
        LastFailedDeviceIsNotPlotter = false;

        (bool connected, bool notPlotter, string error) =
            await _bluetoothService.TryConnectAndSaveAsPlotterAsync(device);

        if (connected)
        {
            // Status becomes Ready before the summary refresh, so the badge reads "Plotter
            // Connected" before the callback leaves the page.
            _applicationStatus.SetReady();
            SelectedDevice = device;
            RefreshSavedDeviceSummary();
            _returnToMembranePrint?.Invoke();
        }
        else
        {
            // The error becomes the status message, which the badge shows unless it is blank.
            _applicationStatus.SetPlotterUnavailable(error);
            LastFailedDeviceAddress = device.Address ?? string.Empty;
            LastFailedDeviceMessage = error;
            LastFailedDeviceIsNotPlotter = notPlotter;
        }

        // Reset after both branches so the next attempt is allowed.
        ConnectingDeviceAddress = string.Empty;
        IsConnecting = false;
    }

    private void OnDeviceFound(BluetoothDeviceDto device)
    {
        // The same address check as Load prevents duplicates; while scanning the text reads
        // "Devices: N".
        _dispatcher?.Invoke(() =>
        {
            if (!Devices.Any(e => e.Address == device.Address))
            {
                Devices.Add(device);
                DeviceCountText = $"Devices: {Devices.Count}";
            }
        });
    }

    private void OnScanCompleted(IReadOnlyList<BluetoothDeviceDto> devices)
    {
        _dispatcher?.Invoke(() =>
        {
            IsScanning = false;
            // Uses the count of the list the service passes, not Devices.Count, so the two can
            // differ.
            DeviceCountText = $"Found: {devices.Count}";
        });
    }

    /// <summary>
    /// Shows the device the service has saved, not SelectedDevice; the address line is prefixed
    /// with "Address: ".
    /// </summary>
    private void RefreshSavedDeviceSummary()
    {
        var savedDevice = _bluetoothService.SavedDevice;
        if (savedDevice is not null)
        {
            IsSelectedDeviceVisible = true;
            SelectedDeviceName = savedDevice.Name;
            SelectedDeviceAddress = $"Address: {savedDevice.Address}";
            UpdatePlotterStatusBadge();
            return;
        }

        IsSelectedDeviceVisible = false;
        SelectedDeviceName = string.Empty;
        SelectedDeviceAddress = "No device selected";
        CurrentPlotterStatusText = "No Plotter";
        CurrentPlotterStatusColor = ColorResourceKeys.TextMutedBrush;
    }

    private void OnApplicationStatusPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only Status or DisplayText changes trigger a refresh; a change to Message alone does
        // not.
        if (e.PropertyName == nameof(IApplicationStatusService.Status) ||
            e.PropertyName == nameof(IApplicationStatusService.DisplayText))
        {
            _dispatcher?.Invoke(RefreshPlotterStatusForSavedDevice);
        }
    }

    private void RefreshPlotterStatusForSavedDevice()
    {
        // Without a saved device the badge keeps the "No Plotter" state set by
        // RefreshSavedDeviceSummary.
        if (_bluetoothService.SavedDevice is not null)
        {
            UpdatePlotterStatusBadge();
        }
    }

    private void UpdatePlotterStatusBadge()
    {
        switch (_applicationStatus.Status)
        {
            case ApplicationStatusKind.Ready:
                CurrentPlotterStatusText = "Plotter Connected";
                CurrentPlotterStatusColor = ColorResourceKeys.SuccessTextBrush;
                break;
            case ApplicationStatusKind.PlotterUnavailable:
                CurrentPlotterStatusText = string.IsNullOrWhiteSpace(_applicationStatus.Message)
                    ? "Plotter Unavailable"
                    : _applicationStatus.Message;
                CurrentPlotterStatusColor = ColorResourceKeys.DangerTextBrush;
                break;
            case ApplicationStatusKind.NoPlotter:
                CurrentPlotterStatusText = "No Plotter";
                CurrentPlotterStatusColor = ColorResourceKeys.TextMutedBrush;
                break;

            // Any other status kind shows the service's DisplayText in the warning colour.
            default:
                CurrentPlotterStatusText = _applicationStatus.DisplayText;
                CurrentPlotterStatusColor = ColorResourceKeys.WarningTextBrush;
                break;
        }
    }
}
