namespace AlviNia.Sdk.Protocol;

/// <summary>Frame numbers 1…255, then round again; thread-safe.</summary>
public sealed class FrameCounter
{
    private int _value;

    public byte Next() => (byte)((Interlocked.Increment(ref _value) - 1) % 255 + 1);
}
