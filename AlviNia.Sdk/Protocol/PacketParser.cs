using System.Runtime.InteropServices;

namespace AlviNia.Sdk.Protocol;

/// <summary>
/// Finds reply frames and the cutter's bare signals in received bytes: <c>FE000000</c> (cut
/// complete), <c>FD000000</c> (buffer full), <c>FC</c> plus three bytes (buffer available), and the
/// 0x82 reply frame that pushes the job's random byte.
/// </summary>
public static class PacketParser
{
    public const byte CutCompleteSignal = 0xFE;
    public const byte BufferFullSignal = 0xFD;
    public const byte BufferAvailableSignal = 0xFC;
    public const int SignalLength = 4;

    private static readonly byte[] FeCutComplete = [CutCompleteSignal, 0, 0, 0];
    private static readonly byte[] FdBufferFull = [BufferFullSignal, 0, 0, 0];

    public sealed record ParseResult(ReplyFrame? Frame, int Consumed, string? ErrorMessage)
    {
        public bool Success => Frame != null;
    }

    /// <summary>
    /// The first well-formed frame with a success or complete result; bytes before it and broken
    /// candidates are skipped. On failure the message tells what the last candidate lacked.
    /// </summary>
    public static ParseResult ParseFirstValid(ReadOnlySpan<byte> data)
    {
        string error = "нет заголовка кадра";
        for (int start = 0; start + 1 < data.Length; start++)
        {
            if (data[start] != CmdConstants.SendHeader1 || data[start + 1] != CmdConstants.SendHeader2)
                continue;
            if (data.Length - start < ReplyFrame.Overhead)
            {
                error = "неполный кадр";
                continue;
            }
            int length = data[start + 4];
            int end = start + ReplyFrame.Overhead + length;
            if (end > data.Length)
            {
                error = "неполный кадр";
                continue;
            }
            if (ReplyFrame.Checksum(data.Slice(start + 2, 3 + length)) != data[end - 1])
            {
                error = "неверная контрольная сумма";
                continue;
            }
            byte result = data[start + 3];
            if (result != CmdConstants.ResultSuccess && result != CmdConstants.ResultComplete)
            {
                error = $"результат 0x{result:X2}";
                continue;
            }
            return new ParseResult(new ReplyFrame(data[start + 2], result, data.Slice(start + 5, length).ToArray()), end, null);
        }
        return new ParseResult(null, 0, error);
    }

    public static bool TryConsumeFirstValid(byte[] data, out ReplyFrame reply, out int consumed)
    {
        var parsed = ParseFirstValid(data);
        reply = parsed.Frame!;
        consumed = parsed.Consumed;
        return parsed.Success;
    }

    /// <summary>A reply frame that reports the cut as complete.</summary>
    public static bool TryFindCutComplete(byte[] data, out ReplyFrame reply)
    {
        reply = ValidFrames(data).FirstOrDefault(f => f.Result == CmdConstants.ResultComplete)!;
        return reply != null;
    }

    public static bool TryFindFeCutComplete(byte[] data) => data.AsSpan().IndexOf(FeCutComplete) >= 0;

    public static bool ContainsFeCutCompletePair(byte[] data) => data.AsSpan().IndexOf([.. FeCutComplete, .. FeCutComplete]) >= 0;

    public static bool TryConsumeFeCutComplete(List<byte> rx) => TryConsume(rx, FeCutComplete);

    public static bool TryConsumeBufferFull(List<byte> rx) => TryConsume(rx, FdBufferFull);

    /// <summary>Removes the first whole FC frame and gives it back.</summary>
    public static bool TryConsumeBufferAvailable(List<byte> rx, out byte[] frame)
    {
        int index = rx.IndexOf(BufferAvailableSignal);
        if (index < 0 || index + SignalLength > rx.Count)
        {
            frame = [];
            return false;
        }
        frame = rx.GetRange(index, SignalLength).ToArray();
        rx.RemoveRange(index, SignalLength);
        return true;
    }

    /// <summary>An FC at the end of what was received, still missing some of its bytes.</summary>
    public static bool HasPartialBufferAvailableFrame(List<byte> rx)
    {
        int index = rx.LastIndexOf(BufferAvailableSignal);
        return index >= 0 && rx.Count - index < SignalLength;
    }

    /// <summary>The random byte of a 0x82 reply frame (the cutter's push or its ReadRandom answer).</summary>
    public static bool TryExtractCommandRandom(byte[] data, out byte random)
    {
        var frame = ValidFrames(data).FirstOrDefault(f => f.Cmd == CmdConstants.CommandRandom && f.Payload.Length > 0);
        random = frame?.Payload[0] ?? 0;
        return frame != null;
    }

    /// <summary>The well-formed success or complete frames in the data, one after another.</summary>
    private static IEnumerable<ReplyFrame> ValidFrames(byte[] data)
    {
        int offset = 0;
        while (ParseFirstValid(data.AsSpan(offset)) is { Success: true } parsed)
        {
            yield return parsed.Frame!;
            offset += parsed.Consumed;
        }
    }

    private static bool TryConsume(List<byte> rx, byte[] signal)
    {
        int index = IndexOfSignal(rx, signal);
        if (index < 0) return false;
        rx.RemoveRange(index, signal.Length);
        return true;
    }

    private static int IndexOfSignal(List<byte> rx, byte[] signal) =>
        CollectionsMarshal.AsSpan(rx).IndexOf(signal);
}
