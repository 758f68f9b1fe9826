/*
 * Declares plotter operations: printing a membrane with layout options, reading device settings,
 * and writing settings one at a time. It exposes a PrintPhaseChanged event carrying PrintPhase
 * values, while the print call returns a success flag, error text and device name. Reads return
 * nullable values or tuples with nullable parts, and each setter returns a bool.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Agent.Services.Plotter
{
    public interface IPlotterPrintService
    {
        /// <summary>
        /// Declared nullable, so it may have no subscribers.
        /// </summary>
        event Action<PrintPhase>? PrintPhaseChanged;

        /// <summary>
        /// Only membraneId is required; the defaults are no material, CutTypeId.AUTO, zero
        /// rotation, no mirroring, no X/Y exchange, and centering on the sheet.
        /// </summary>
        Task<(bool success, string? error, string? deviceName)> PrintLecaloFileAsync(
            int membraneId,
            int? materialId = null,
            CutTypeId cutTypeId = CutTypeId.AUTO,
            double rotationDegrees = 0.0,
            bool mirrorX = false,
            bool mirrorY = false,
            bool exchangeXY = false,
            bool centerOnSheet = true,
            CancellationToken cancellationToken = default);

        Task<bool> HasSavedBluetoothDeviceAsync(CancellationToken cancellationToken = default);

        Task<string?> GetVersionAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Tuple order is force then velocity, though the method name lists velocity first; the
        /// whole result may be null.
        /// </summary>
        Task<(int force, int velocity)?> GetVelocityForceAsync(CancellationToken cancellationToken = default);

        Task<double?> GetHomeDistanceAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Feeding distance is read and written as a string, unlike home distance, which is a
        /// double.
        /// </summary>
        Task<string?> GetFeedingDistanceAsync(CancellationToken cancellationToken = default);

        Task<string?> GetDeviceIdAsync(CancellationToken cancellationToken = default);

        Task<string?> GetUserAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The whole tuple may be null.
        /// </summary>
        Task<(bool tintedFilm, int tintedFilmValue)?> GetReactionSettingsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a non-nullable tuple whose firmware and software version parts may each be null.
        /// </summary>
        Task<(string? firmware, string? softwareVersion)> GetDeviceInfoAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Bundles force, velocity, an optional close-handle value and a non-null feeding distance
        /// string; the whole tuple may be null.
        /// </summary>
        Task<(int force, int velocity, double? closeHandle, string feedingDistance)?> GetAllSettingsAsync(CancellationToken cancellationToken = default);

        Task<bool> SetForceAsync(int force, CancellationToken cancellationToken = default);

        Task<bool> SetVelocityAsync(int velocity, CancellationToken cancellationToken = default);

        Task<bool> SetUserIdAsync(string userId, CancellationToken cancellationToken = default);

        Task<bool> SetHomeDistanceAsync(double distance, CancellationToken cancellationToken = default);

        Task<bool> SetAngleHandleAsync(double angle, CancellationToken cancellationToken = default);

        Task<bool> SetCloseHandleAsync(double closeHandle, CancellationToken cancellationToken = default);

        Task<bool> SetRotationAsync(double rotation, CancellationToken cancellationToken = default);

        Task<bool> SetFeedingDistanceAsync(string distance, CancellationToken cancellationToken = default);

        Task<bool> SetKnifeOffsetAsync(double offset, CancellationToken cancellationToken = default);

        Task<bool> SetTintedFilmAsync(bool enabled, CancellationToken cancellationToken = default);

        /// <summary>
        /// The value defaults to 30 when only the flag is given; the bool and int pair has the same
        /// shape as GetReactionSettingsAsync's result.
        /// </summary>
        Task<bool> SetReactionSettingsAsync(bool enabled, int value = 30, CancellationToken cancellationToken = default);

        Task<bool> SetLedAsync(bool enabled, CancellationToken cancellationToken = default);

        /// <summary>
        /// Scale takes two integers, unlike the double-valued distance and angle setters.
        /// </summary>
        Task<bool> SetScaleXYAsync(int x, int y, CancellationToken cancellationToken = default);

        Task<bool> SaveParametersAsync(CancellationToken cancellationToken = default);

        Task<bool> ResetDeviceAsync(CancellationToken cancellationToken = default);

        Task<bool> TestCommandAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes a password string, unlike ResetDeviceAsync, which takes no arguments.
        /// </summary>
        Task<bool> ResetUserAsync(string password, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Values carried by PrintPhaseChanged and passed to the status store's Update and the session
    /// state's UpdatePhase.
    /// </summary>
    public enum PrintPhase
    {
        Connecting,
        RequestingData,
        Sending,
        AckReceived,
        Cutting,
        Completed,
        Failed,
        Timeout
    }
}
