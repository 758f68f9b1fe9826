namespace ZaltaRo.Contracts.Cutting;

/// <summary>Well-known cutter catalog ids (<see cref="CutterDescriptorDto.Id"/>).</summary>
public static class CutterIds
{
    /// <summary>
    /// These ids are matched as exact strings against CutterDescriptorDto.Id, so keep their
    /// spelling as it is.
    /// </summary>
    public const string ZeroPlotter = "zeroploter";
    /// <summary>
    /// Catalogue id for this cutter.
    /// </summary>
    public const string AlviNia = "alvinia";
    /// <summary>
    /// Catalogue id for this cutter.
    /// </summary>
    public const string AlphaSkin = "alphaskin";
    /// <summary>
    /// Id used for the emulated cutter entry.
    /// </summary>
    public const string Emulation = "emulation";
}

/// <summary>
/// Typed client for the cutter catalog.
/// </summary>
public interface ICuttersClient
{
    /// <summary>Fetch the full cutter catalog.</summary>
    Task<IReadOnlyList<CutterDescriptorDto>> ListAsync(CancellationToken cancellationToken = default);
}
