namespace AlviNia.Sdk.Transport;

/// <summary>
/// A byte link to the cutter (Bluetooth RFCOMM, serial, …); the caller of the SDK hands one in.
/// </summary>
public interface ICutterTransport : IDisposable
{
    bool IsConnected { get; }

    Task ConnectAsync(CancellationToken ct = default);

    Task DisconnectAsync();

    Task WriteAsync(byte[] data, CancellationToken ct = default);

    /// <summary>
    /// Waits up to <paramref name="timeoutMs"/> for bytes and returns all that are available; an
    /// empty array when none came in time.
    /// </summary>
    Task<byte[]> ReadAvailableAsync(int timeoutMs, CancellationToken ct = default);
}
