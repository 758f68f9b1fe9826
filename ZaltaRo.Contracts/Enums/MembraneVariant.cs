namespace ZaltaRo.Contracts.Enums;

/// <summary>Membrane variant</summary>
public enum MembraneVariant
{
    /// <summary>Membrane with cutout</summary>
    Cutout = 1,
    /// <summary>Membrane without cutout</summary>
    NoCutout = 2,
    /// <summary>Membrane body</summary>
    Body = 3,
    /// <summary>Anti-spy membrane</summary>
    Antispy = 4
}
