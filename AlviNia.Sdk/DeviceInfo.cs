/*
 * Declares the exception the client throws for read timeouts, invalid replies and short payloads,
 * and an immutable snapshot of the device values read in one pass.
 */
namespace AlviNia.Sdk;

public sealed class ProtocolException : Exception
{
    public ProtocolException(string message) : base(message) { }
    public ProtocolException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Properties are init-only, and the strings default to empty rather than null.
/// </summary>
public sealed class DeviceInfo
{
    public string DeviceIdHex { get; init; } = string.Empty;
    public string BluetoothNumber { get; init; } = string.Empty;
    public string SoftVersion { get; init; } = string.Empty;
    public string HardwareVersion { get; init; } = string.Empty;
    public short Speed { get; init; }
    public short Pressure { get; init; }
    public short BaseX { get; init; }
    public short BaseY { get; init; }
    public short ScaleX { get; init; }
    public short ScaleY { get; init; }
    public byte AutoPager { get; init; }
    public byte Light { get; init; }
    public byte Status { get; init; }

    /// <summary>
    /// AutoPager, Light and Status are set but left out of this text.
    /// </summary>
    public override string ToString() =>
        $"DeviceInfo({DeviceIdHex}, BLE={BluetoothNumber}, SW={SoftVersion}, HW={HardwareVersion}, " +
        $"Speed={Speed}, Pressure={Pressure}, Base=({BaseX},{BaseY}), Scale=({ScaleX},{ScaleY}))";
}
