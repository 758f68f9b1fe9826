/*
 * Stores the single chosen plotter as a JSON file in the agent's settings folder, using the
 * serializer's default options for both reading and writing. A missing or unparsable file reads as
 * no device.
 */
using System.Text.Json;
using ZaltaRo.Contracts.Dtos;

namespace ZaltaRo.Agent.Services.Bluetooth
{
    /// <summary>The one saved plotter, kept as JSON in the agent's settings folder.</summary>
    public sealed class BluetoothSettingsService : IBluetoothSettingsService
    {
        /// <summary>
        /// Resolved, and its folder created, when the service is constructed.
        /// </summary>
        private readonly string _filePath = AgentSettingsFolder.PathOf("bluetooth-plotter.json");

        public async Task<BluetoothDeviceDto?> GetSavedDeviceAsync(CancellationToken cancellationToken = default)
        {
            if (!File.Exists(_filePath)) return null;
            try
            {
                await using var stream = File.OpenRead(_filePath);
                // A file holding JSON null also yields null.
                return await JsonSerializer.DeserializeAsync<BluetoothDeviceDto>(stream, cancellationToken: cancellationToken);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public async Task SaveDeviceAsync(BluetoothDeviceDto device, CancellationToken cancellationToken = default)
        {
            // File.Create truncates the file, so the new device replaces any earlier one.
            await using var stream = File.Create(_filePath);
            await JsonSerializer.SerializeAsync(stream, device, cancellationToken: cancellationToken);
        }

        public Task ClearAsync(CancellationToken cancellationToken = default)
        {
            // File.Delete does not throw when the file is already gone, so clearing twice is
            // harmless.
            File.Delete(_filePath);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The file is parsed rather than only checked for existence, so a corrupt file counts as
        /// no saved device.
        /// </summary>
        public async Task<bool> HasSavedDeviceAsync(CancellationToken cancellationToken = default) =>
            await GetSavedDeviceAsync(cancellationToken) != null;
    }
}
