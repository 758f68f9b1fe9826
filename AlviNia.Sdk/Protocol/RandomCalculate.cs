namespace AlviNia.Sdk.Protocol;

/// <summary>The PLT scramble: every byte XOR the random byte that the cutter gave for the job.</summary>
public static class RandomCalculate
{
    public static byte[] Apply(byte[] data, byte random)
    {
        var result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
            result[i] = (byte)(data[i] ^ random);
        return result;
    }
}
