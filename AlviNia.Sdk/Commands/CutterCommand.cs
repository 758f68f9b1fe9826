namespace AlviNia.Sdk.Commands;

/// <summary>
/// One command to the cutter: a register (or mode) byte and its payload.
/// </summary>
/// <remarks>
/// Wire form: <c>SendHeader1 SendHeader2 counter channel cmd len payload[len] checksum</c>, where
/// checksum is the low byte of the sum of the bytes from counter to the end of the payload.
/// </remarks>
public abstract class CutterCommand
{
    public const int Overhead = 7;

    protected CutterCommand(byte cmd, params byte[] payload)
    {
        Cmd = cmd;
        Payload = payload;
    }

    public byte Cmd { get; }

    public byte[] Payload { get; }

    public byte[] Build(byte counter, byte channel)
    {
        var frame = new byte[Overhead + Payload.Length];
        frame[0] = CmdConstants.SendHeader1;
        frame[1] = CmdConstants.SendHeader2;
        frame[2] = counter;
        frame[3] = channel;
        frame[4] = Cmd;
        frame[5] = (byte)Payload.Length;
        Payload.CopyTo(frame, 6);
        frame[^1] = Protocol.ReplyFrame.Checksum(frame.AsSpan(2, 4 + Payload.Length));
        return frame;
    }

    /// <summary>16-bit register values travel big-endian, as ReadInt16Async reads them.</summary>
    protected static byte[] Int16(int value) => [(byte)(value >> 8), (byte)value];
}
