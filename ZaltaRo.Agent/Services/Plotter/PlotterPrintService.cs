/*
 * Talks to the plotter saved in the Bluetooth settings through the AlviNia SDK's CutterClient,
 * over an RFCOMM transport built from the device address. Each public operation that reaches the
 * plotter opens its own connection, does its reads or writes and disconnects; nothing stays open
 * between calls. Printing reports progress through PrintPhaseChanged and returns a success flag,
 * error text and device name rather than throwing, except on cancellation. Register reads and
 * writes go through WithClientAsync, which turns a missing device or any non-cancellation failure
 * into a fallback value, so callers get null or false instead of an exception.
 */
using AlviNia.Sdk;
using AlviNia.Sdk.Commands;
using AppClient;
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Services.Bluetooth;
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Agent.Services.Plotter
{
    /// <summary>
    /// Prints membrane files on the saved AlviNia plotter and reads or sets its registers, each call
    /// in its own session over RFCOMM. Settings the cutter has no register for answer null or false.
    /// </summary>
    public sealed class PlotterPrintService : IPlotterPrintService
    {
        private readonly IBluetoothSettingsService _settings;
        private readonly ILecaloMembraneFilesClient _membraneFiles;
        private readonly ILogger<PlotterPrintService> _logger;

        public PlotterPrintService(IBluetoothSettingsService settings, ILecaloMembraneFilesClient membraneFiles, ILogger<PlotterPrintService> logger)
        {
            _settings = settings;
            _membraneFiles = membraneFiles;
            _logger = logger;
        }

        /// <summary>
        /// Raised on whatever thread runs the print, in the order Connecting, RequestingData,
        /// Sending, Cutting, Completed on success; on a failure, Timeout or Failed is raised in
        /// place of the later phases.
        /// </summary>
        public event Action<PrintPhase>? PrintPhaseChanged;

        public async Task<(bool success, string? error, string? deviceName)> PrintLecaloFileAsync(
            int membraneId, int? materialId = null, CutTypeId cutTypeId = CutTypeId.AUTO, double rotationDegrees = 0.0,
            bool mirrorX = false, bool mirrorY = false, bool exchangeXY = false, bool centerOnSheet = true,
            CancellationToken cancellationToken = default)
        {
            var device = await _settings.GetSavedDeviceAsync(cancellationToken);
            // With no saved device, the method returns before any phase is raised and without a
            // device name.
            if (device == null) return (false, "Плоттер не выбран.", null);
            try
            {
                PrintPhaseChanged?.Invoke(PrintPhase.Connecting);
                // The client is disposed when the method leaves, on success or failure;
                // DisconnectAsync runs only on the success path.
                using var client = new CutterClient(new RfcommCutterTransport(device.Address));
                await client.ConnectAsync(cancellationToken);

                PrintPhaseChanged?.Invoke(PrintPhase.RequestingData);
                // The plotter is connected before the server is asked for the cut data, so a
                // connection failure ends the print without any server request.
                var prepared = await _membraneFiles.PrepareForPrint(membraneId, CutterIds.AlviNia, materialId, cutTypeId,
                    rotationDegrees, mirrorX, mirrorY, exchangeXY, centerOnSheet, cancellationToken: cancellationToken);
                // A null answer and a job without a payload both give an empty array, and an empty
                // payload is turned into a failure, so prepared is non-null past this check.
                var payload = prepared?.Job.GetPayloadBytes() ?? [];
                if (payload.Length == 0) throw new InvalidOperationException("Сервер не прислал данных реза для этого лимбуса.");

                PrintPhaseChanged?.Invoke(PrintPhase.Sending);
                // Pressure and speed are written only when the server sent them; otherwise they
                // are not written in this session.
                if (prepared!.Force is { } force) await client.SetPressureAsync(force, cancellationToken);
                if (prepared.Speed is { } speed) await client.SetSpeedAsync(speed, cancellationToken);
                // The Cutting phase is raised from the sender's callback, at the moment the sender
                // reports that cutting has begun.
                await new PltSender(client).SendAsync(payload, new PltSender.Options
                {
                    OnCuttingStarted = () => PrintPhaseChanged?.Invoke(PrintPhase.Cutting),
                }, cancellationToken);
                await client.DisconnectAsync();

                PrintPhaseChanged?.Invoke(PrintPhase.Completed);
                return (true, null, device.Name);
            }
            catch (TimeoutException ex)
            {
                // Caught before the general handler, so a timeout is reported as Timeout, not
                // Failed, and its message goes back as the error text.
                _logger.LogWarning(ex, "Print of membrane {MembraneId} timed out", membraneId);
                PrintPhaseChanged?.Invoke(PrintPhase.Timeout);
                return (false, ex.Message, device.Name);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Every other failure, an empty payload included, becomes Failed;
                // OperationCanceledException is let through, so a cancelled print raises no final
                // phase and the caller gets the exception.
                _logger.LogError(ex, "Print of membrane {MembraneId} failed", membraneId);
                PrintPhaseChanged?.Invoke(PrintPhase.Failed);
                return (false, ex.Message, device.Name);
            }
        }

        public Task<bool> HasSavedBluetoothDeviceAsync(CancellationToken cancellationToken = default) => _settings.HasSavedDeviceAsync(cancellationToken);

        /// <summary>
        /// Reads the software version as ASCII; the result is null when no device is saved or the
        /// read fails.
        /// </summary>
        public Task<string?> GetVersionAsync(CancellationToken cancellationToken = default) =>
            WithClientAsync<string?>(async c => await c.ReadAsciiAsync(new ReadSoftVersion(), cancellationToken), null, cancellationToken);

        /// <summary>Force is the cutter's pressure register, velocity its speed register.</summary>
        public Task<(int force, int velocity)?> GetVelocityForceAsync(CancellationToken cancellationToken = default) =>
            WithClientAsync<(int, int)?>(async c => (await c.ReadInt16Async(new ReadPressure(), cancellationToken), await c.ReadInt16Async(new ReadSpeed(), cancellationToken)),
                null, cancellationToken);

        /// <summary>
        /// The device id is the raw reply payload as upper-case hexadecimal, so the bytes 0x0A and
        /// 0xFF give 0AFF.
        /// </summary>
        public Task<string?> GetDeviceIdAsync(CancellationToken cancellationToken = default) =>
            WithClientAsync<string?>(async c => Convert.ToHexString((await c.SendAsync(new ReadDeviceId(), ct: cancellationToken)).Payload), null, cancellationToken);

        /// <summary>The hardware version stands for the firmware.</summary>
        public Task<(string? firmware, string? softwareVersion)> GetDeviceInfoAsync(CancellationToken cancellationToken = default) =>
            WithClientAsync<(string?, string?)>(async c => (await c.ReadAsciiAsync(new ReadHardwareVersion(), cancellationToken), await c.ReadAsciiAsync(new ReadSoftVersion(), cancellationToken)),
                (null, null), cancellationToken);

        /// <summary>The cutter has no close-handle or feeding-distance register: those stay empty.</summary>
        public async Task<(int force, int velocity, double? closeHandle, string feedingDistance)?> GetAllSettingsAsync(CancellationToken cancellationToken = default) =>
            await GetVelocityForceAsync(cancellationToken) is { } settings ? (settings.force, settings.velocity, null, string.Empty) : null;

        /// <summary>
        /// Each setter returns true only when its write finished without error; false covers both a
        /// missing saved device and a failed write.
        /// </summary>
        public Task<bool> SetForceAsync(int force, CancellationToken cancellationToken = default) => SetAsync(c => c.SetPressureAsync(force, cancellationToken), cancellationToken);
        public Task<bool> SetVelocityAsync(int velocity, CancellationToken cancellationToken = default) => SetAsync(c => c.SetSpeedAsync(velocity, cancellationToken), cancellationToken);
        public Task<bool> SetLedAsync(bool enabled, CancellationToken cancellationToken = default) => SetAsync(c => c.SetLedAsync(enabled, cancellationToken), cancellationToken);
        public Task<bool> TestCommandAsync(CancellationToken cancellationToken = default) => SetAsync(c => c.TestCutAsync(cancellationToken), cancellationToken);
        public Task<bool> ResetDeviceAsync(CancellationToken cancellationToken = default) => SetAsync(c => c.RebootAsync(cancellationToken), cancellationToken);

        /// <summary>
        /// Both scales are written in one session, X first, and a failure on either gives false.
        /// </summary>
        public Task<bool> SetScaleXYAsync(int x, int y, CancellationToken cancellationToken = default) =>
            SetAsync(async c => { await c.SetScaleXAsync(x, cancellationToken); await c.SetScaleYAsync(y, cancellationToken); }, cancellationToken);

        // No register on the AlviNia cutter.
        public Task<double?> GetHomeDistanceAsync(CancellationToken cancellationToken = default) => Task.FromResult<double?>(null);
        public Task<string?> GetFeedingDistanceAsync(CancellationToken cancellationToken = default) => Task.FromResult<string?>(null);
        public Task<string?> GetUserAsync(CancellationToken cancellationToken = default) => Task.FromResult<string?>(null);
        public Task<(bool tintedFilm, int tintedFilmValue)?> GetReactionSettingsAsync(CancellationToken cancellationToken = default) => Task.FromResult<(bool, int)?>(null);
        /// <summary>
        /// Settings without a register answer false at once, without opening a connection, so
        /// callers see them as not applied.
        /// </summary>
        public Task<bool> SetUserIdAsync(string userId, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetHomeDistanceAsync(double distance, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetAngleHandleAsync(double angle, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetCloseHandleAsync(double closeHandle, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetRotationAsync(double rotation, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetFeedingDistanceAsync(string distance, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetKnifeOffsetAsync(double offset, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetTintedFilmAsync(bool enabled, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SetReactionSettingsAsync(bool enabled, int value = 30, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> SaveParametersAsync(CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> ResetUserAsync(string password, CancellationToken cancellationToken = default) => Task.FromResult(false);

        /// <summary>
        /// Adapts a write to WithClientAsync: the lambda yields true once the write is done, and
        /// false is the fallback.
        /// </summary>
        private Task<bool> SetAsync(Func<CutterClient, Task> write, CancellationToken cancellationToken) =>
            WithClientAsync(async c => { await write(c); return true; }, false, cancellationToken);

        /// <summary>One session with the saved plotter; any failure gives the fallback.</summary>
        private async Task<T> WithClientAsync<T>(Func<CutterClient, Task<T>> action, T fallback, CancellationToken cancellationToken)
        {
            // The saved device is looked up on every call, so a change of plotter applies from the
            // next call.
            var device = await _settings.GetSavedDeviceAsync(cancellationToken);
            if (device == null) return fallback;
            try
            {
                using var client = new CutterClient(new RfcommCutterTransport(device.Address));
                await client.ConnectAsync(cancellationToken);
                // If the action throws, DisconnectAsync is skipped and the using declaration still
                // disposes the client.
                var result = await action(client);
                await client.DisconnectAsync();
                return result;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Logged as a warning only; cancellation is excluded by the filter and reaches the
                // caller.
                _logger.LogWarning(ex, "Plotter request to {Address} failed", device.Address);
                return fallback;
            }
        }
    }
}
