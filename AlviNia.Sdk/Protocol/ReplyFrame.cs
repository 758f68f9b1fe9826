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

    public static byte Checksum(ReadOnlySpan<byte> bytes)
    {
        int sum = 0;
        foreach (var b in bytes) sum += b;
        return (byte)sum;
    }
}
