/*
 * Declares Bluetooth device discovery and plotter choice: the discovered device list, a scanning
 * flag, the selected and saved devices, and events for a found device, a finished scan and a
 * selection change.
 */
using ZaltaRo.Contracts.Dtos;

namespace ZaltaRo.Agent.Services.Bluetooth
{
    public interface IBluetoothDeviceService
    {
        IReadOnlyList<BluetoothDeviceDto> Devices { get; }

        bool IsScanning { get; }

        BluetoothDeviceDto? SelectedDevice { get; }

        BluetoothDeviceDto? SavedDevice { get; }

        Task ScanAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Periodic scanning takes its interval as a TimeSpan and starts and stops without
        /// returning a task, unlike the one-shot ScanAsync.
        /// </summary>
        void StartPeriodicScan(TimeSpan interval);

        void StopPeriodicScan();

        /// <summary>
        /// Accepts null.
        /// </summary>
        void SelectDevice(BluetoothDeviceDto? device);

        Task SaveSelectedDeviceAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Reports the outcome as a tuple of Success, a separate DeviceNotReady flag and an
        /// optional Error text.
        /// </summary>
        Task<(bool Success, bool DeviceNotReady, string? Error)> TryConnectAndSaveAsPlotterAsync(BluetoothDeviceDto device, CancellationToken cancellationToken = default);

        Task LoadSavedDeviceAsync(CancellationToken cancellationToken = default);

        Task ClearSavedDeviceAsync(CancellationToken cancellationToken = default);

        event Action<BluetoothDeviceDto> DeviceFound;

        event Action<IReadOnlyList<BluetoothDeviceDto>> ScanCompleted;

        event Action<BluetoothDeviceDto?> SelectedDeviceChanged;
    }
}
