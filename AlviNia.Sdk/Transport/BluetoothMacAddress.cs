/*
 * Turns a Bluetooth MAC string into one canonical form. NormalizeHex keeps only hex digits,
 * requires exactly 12 and uppercases them; the other two conversions build on it, so all three
 * reject the same bad input.
 */
using InTheHand.Net;

namespace AlviNia.Sdk.Transport;

/// <summary>Канонизация MAC для RFCOMM/SPP.</summary>
public static class BluetoothMacAddress
{
    /// <summary>12 hex-символов в верхнем регистре без разделителей (например <c>AABBCCDDEEFF</c>).</summary>
    public static string NormalizeHex(string address)
    {
        if (string.IsNullOrWhiteSpace(address))
            throw new ArgumentException("Bluetooth MAC не задан.", nameof(address));

        // Every non-hex character is dropped, so any separator style works: "aa-bb-cc-dd-ee-ff"
        // becomes "aabbccddeeff".
        var hex = new string(address.Where(Uri.IsHexDigit).ToArray());
        if (hex.Length != 12)
        {
            throw new FormatException(
                $"Некорректный Bluetooth MAC «{address}»: ожидается 12 hex-символов, получено {hex.Length}.");
        }

        return hex.ToUpperInvariant();
    }

    /// <summary>Формат InTheHand: прописные, разделённые двоеточиями.</summary>
    public static string ToCanonicalString(string address)
    {
        var hex = NormalizeHex(address);
        // Splits the 12 digits into six pairs: "AABBCCDDEEFF" becomes "AA:BB:CC:DD:EE:FF".
        return string.Join(
            ':',
            Enumerable.Range(0, 6).Select(i => hex.Substring(i * 2, 2)));
    }

    public static BluetoothAddress ToBluetoothAddress(string address) =>
        BluetoothAddress.Parse(ToCanonicalString(address));
}
