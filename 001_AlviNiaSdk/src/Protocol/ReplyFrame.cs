namespace AlviNia.Sdk.Protocol;

/// <summary>
/// A reply from the cutter: the command it answers, its result code
/// (<see cref="CmdConstants.ResultSuccess"/> or <see cref="CmdConstants.ResultComplete"/>) and its payload.
/// </summary>
/// <remarks>
/// Wire form: <c>SendHeader1 SendHeader2 cmd result len payload[len] checksum</c>, where checksum is
/// the low byte of the sum of cmd, result, len and the payload.
/// </remarks>
public sealed record ReplyFrame(byte Cmd, byte Result, byte[] Payload)
{
    public const int Overhead = 6;

    public byte[] ToBytes()
    {
        var frame = new byte[Overhead + Payload.Length];
        frame[0] = CmdConstants.SendHeader1;
        frame[1] = CmdConstants.SendHeader2;
        frame[2] = Cmd;
        frame[3] = Result;
        frame[4] = (byte)Payload.Length;
        Payload.CopyTo(frame, 5);
        frame[^1] = Checksum(frame.AsSpan(2, 3 + Payload.Length));
        return frame;
    }

    public static byte Checksum(ReadOnlySpan<byte> bytes)
    {
        int sum = 0;
        foreach (var b in bytes) sum += b;
        return (byte)sum;
    }
}
