/*
 * Holds one cut job for a cutter: its id, wire format, payload as text or Base64, and optional
 * force, speed and sheet size in millimetres.
 */
using System.Text;

namespace ZaltaRo.Contracts.Cutting;

public class CutJobDto
{
    public string CutterId { get; init; } = CutterIds.ZeroPlotter;

    public WireFormat WireFormat { get; init; }

    public string? WirePayloadText { get; init; }

    public string? WirePayloadBase64 { get; init; }

    public int? Force { get; set; }
    public int? Speed { get; set; }

    public int? SheetWidthMm { get; init; }
    public int? SheetHeightMm { get; init; }

    public byte[] GetPayloadBytes()
    {
        // Base64 takes priority here, while GetPayloadText prefers the text form; with neither set
        // the result is an empty array.
        if (!string.IsNullOrEmpty(WirePayloadBase64))
            return Convert.FromBase64String(WirePayloadBase64);
        if (!string.IsNullOrEmpty(WirePayloadText))
            return Encoding.ASCII.GetBytes(WirePayloadText);
        return [];
    }

    public string? GetPayloadText()
    {
        if (!string.IsNullOrEmpty(WirePayloadText))
            return WirePayloadText;
        if (!string.IsNullOrEmpty(WirePayloadBase64))
            return Encoding.ASCII.GetString(Convert.FromBase64String(WirePayloadBase64));
        return null;
    }
}
