// Stand-in for InTheHand.Net.BluetoothAddress (the InTheHand.Net.Bluetooth package is not served
// here): a 48-bit Bluetooth device address, parsed from its colon-separated hex form.
using System.Globalization;

namespace InTheHand.Net;

public sealed class BluetoothAddress
{
    private readonly ulong _value;

    public BluetoothAddress(ulong value) => _value = value & 0xFFFF_FFFF_FFFF;

    /// <summary>Parses "AA:BB:CC:DD:EE:FF" (six two-digit hex groups).</summary>
    public static BluetoothAddress Parse(string address)
    {
        var parts = address.Split(':');
        if (parts.Length != 6 || parts.Any(p => p.Length != 2 || !p.All(Uri.IsHexDigit)))
            throw new FormatException($"'{address}' is not a Bluetooth address of the form AA:BB:CC:DD:EE:FF.");
        return new BluetoothAddress(ulong.Parse(string.Concat(parts), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
    }

    public override string ToString() => _value.ToString("X12", CultureInfo.InvariantCulture);
}
