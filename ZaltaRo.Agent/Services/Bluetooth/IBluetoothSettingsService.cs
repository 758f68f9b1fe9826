/*
 * Declares asynchronous persistence of one Bluetooth device: read it, which may yield null, save
 * it, clear it, or check whether one is saved.
 */
using ZaltaRo.Contracts.Dtos;

namespace ZaltaRo.Agent.Services.Bluetooth
{
    public interface IBluetoothSettingsService
    {
        Task<BluetoothDeviceDto?> GetSavedDeviceAsync(CancellationToken cancellationToken = default);

        Task SaveDeviceAsync(BluetoothDeviceDto device, CancellationToken cancellationToken = default);

        Task ClearAsync(CancellationToken cancellationToken = default);

        Task<bool> HasSavedDeviceAsync(CancellationToken cancellationToken = default);
    }
}
