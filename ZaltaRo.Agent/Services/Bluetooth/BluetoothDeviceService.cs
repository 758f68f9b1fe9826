/*
 * Keeps the list of nearby Bluetooth devices, the user's selection and the saved plotter, and
 * updates the application status. ScanAsync runs one discovery at a time and publishes the results
 * through events and the Devices snapshot; a timer can repeat it. TryConnectAndSaveAsPlotterAsync
 * probes a device with the AlviNia SDK over RFCOMM, and only when it answers does it select and
 * save the device. LoadSavedDeviceAsync and ClearSavedDeviceAsync set Ready or NoPlotter from the
 * saved device alone.
 */
using AlviNia.Sdk;
using AlviNia.Sdk.Transport;
using InTheHand.Net.Sockets;
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Contracts.Dtos;

namespace ZaltaRo.Agent.Services.Bluetooth
{
    /// <summary>
    /// Scans with the Bluetooth radio, keeps the found devices and the selection, and saves a device
    /// as the plotter once it has answered as an AlviNia cutter.
    /// </summary>
    public sealed class BluetoothDeviceService : IBluetoothDeviceService, IDisposable
    {
        private readonly IBluetoothSettingsService _settings;
        private readonly IApplicationStatusService _applicationStatus;
        private readonly ILogger<BluetoothDeviceService> _logger;
        /// <summary>
        /// Guards _devices and the IsScanning check-and-set, so a timer-driven scan and a caller's
        /// scan cannot both start.
        /// </summary>
        private readonly object _gate = new();
        private List<BluetoothDeviceDto> _devices = new();
        private Timer? _periodicScan;

        public BluetoothDeviceService(IBluetoothSettingsService settings, IApplicationStatusService applicationStatus, ILogger<BluetoothDeviceService> logger)
        {
            _settings = settings;
            _applicationStatus = applicationStatus;
            _logger = logger;
        }

        public IReadOnlyList<BluetoothDeviceDto> Devices
        {
            // Returns a copy, so callers can enumerate it while a scan replaces the list.
            get { lock (_gate) return _devices.ToList(); }
        }

        public bool IsScanning { get; private set; }
        public BluetoothDeviceDto? SelectedDevice { get; private set; }
        public BluetoothDeviceDto? SavedDevice { get; private set; }

        public event Action<BluetoothDeviceDto>? DeviceFound;
        public event Action<IReadOnlyList<BluetoothDeviceDto>>? ScanCompleted;
        public event Action<BluetoothDeviceDto?>? SelectedDeviceChanged;

        public async Task ScanAsync(CancellationToken cancellationToken = default)
        {
            lock (_gate)
            {
                // While a scan is running, a second call returns at once and raises no events.
                if (IsScanning) return;
                IsScanning = true;
            }
            var found = new List<BluetoothDeviceDto>();
            try
            {
                using var client = new BluetoothClient();
                // The token is checked only before discovery starts; a discovery already running
                // is not interrupted by it.
                var discovered = await Task.Run(client.DiscoverDevices, cancellationToken);
                foreach (var info in discovered)
                {
                    // Addresses are kept in BluetoothMacAddress's canonical form, the same string
                    // later given to the RFCOMM transport.
                    var device = new BluetoothDeviceDto { Name = info.DeviceName, Address = BluetoothMacAddress.ToCanonicalString(info.DeviceAddress.ToString()) };
                    found.Add(device);
                    DeviceFound?.Invoke(device);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // A failed scan is only logged; devices found before the failure stay in the
                // result.
                _logger.LogWarning(ex, "Bluetooth scan failed");
            }
            finally
            {
                lock (_gate)
                {
                    // Runs on success, failure and cancellation alike: the list becomes this
                    // scan's findings (empty if discovery failed at once), and ScanCompleted is
                    // raised after the lock is released.
                    _devices = found;
                    IsScanning = false;
                }
                ScanCompleted?.Invoke(found);
            }
        }

        public void StartPeriodicScan(TimeSpan interval)
        {
            StopPeriodicScan();
            // A due time of zero starts a scan immediately. Ticks that arrive while a scan is
            // running are skipped by the IsScanning check. The previous timer is disposed first,
            // so only one exists.
            _periodicScan = new Timer(_ => _ = ScanAsync(), null, TimeSpan.Zero, interval);
        }

        public void StopPeriodicScan()
        {
            _periodicScan?.Dispose();
            _periodicScan = null;
        }

        public void SelectDevice(BluetoothDeviceDto? device)
        {
            // The event fires on every call, even for the same device or for null.
            SelectedDevice = device;
            SelectedDeviceChanged?.Invoke(device);
        }

        public async Task SaveSelectedDeviceAsync(CancellationToken cancellationToken = default)
        {
            if (SelectedDevice == null) return;
            await _settings.SaveDeviceAsync(SelectedDevice, cancellationToken);
            // Set only after the file write completes, so a failed write keeps the previous
            // SavedDevice.
            SavedDevice = SelectedDevice;
        }

        /// <summary>
        /// Connects over RFCOMM and reads the device snapshot: a device that cannot be reached is an
        /// error, one that connects but gives no AlviNia device info is not a plotter (not ready).
        /// </summary>
        public async Task<(bool Success, bool DeviceNotReady, string? Error)> TryConnectAndSaveAsPlotterAsync(BluetoothDeviceDto device, CancellationToken cancellationToken = default)
        {
            // Disposed on every exit path; the explicit disconnect below runs only once the
            // connection succeeded.
            using var client = new CutterClient(new RfcommCutterTransport(device.Address));
            try
            {
                await client.ConnectAsync(cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "Connecting to {Address} failed", device.Address);
                // (false, false, message): the device could not be reached at all.
                return (false, false, ex.Message);
            }
            try
            {
                var info = await client.ReadDeviceInfoAsync(cancellationToken);
                _logger.LogInformation("Plotter found at {Address}: {Info}", device.Address, info);
            }
            catch (Exception ex) when (ex is ProtocolException or IOException)
            {
                _logger.LogWarning(ex, "{Address} did not answer as a plotter", device.Address);
                // (false, true, message): the link worked but the device did not answer as a
                // plotter. Exceptions of other types still propagate, after the disconnect.
                return (false, true, ex.Message);
            }
            finally
            {
                await client.DisconnectAsync();
            }
            // Reached only after a successful read and disconnect; selecting raises
            // SelectedDeviceChanged before the save.
            SelectDevice(device);
            await SaveSelectedDeviceAsync(cancellationToken);
            return (true, false, null);
        }

        public async Task LoadSavedDeviceAsync(CancellationToken cancellationToken = default)
        {
            SavedDevice = await _settings.GetSavedDeviceAsync(cancellationToken);
            // Only the presence of a saved device decides the status; no connection is attempted.
            if (SavedDevice == null) _applicationStatus.SetNoPlotter();
            else _applicationStatus.SetReady();
        }

        public async Task ClearSavedDeviceAsync(CancellationToken cancellationToken = default)
        {
            await _settings.ClearAsync(cancellationToken);
            SavedDevice = null;
            _applicationStatus.SetNoPlotter();
        }

        /// <summary>
        /// Only the periodic scan timer is released.
        /// </summary>
        public void Dispose() => StopPeriodicScan();
    }
}
