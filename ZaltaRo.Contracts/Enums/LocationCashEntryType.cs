namespace ZaltaRo.Contracts.Enums;

/// <summary>Kind of a location cash entry.</summary>
public enum LocationCashEntryType
{
    /// <summary>
    /// The only kind so far; it stays 0, the default value.
    /// </summary>
    Sale = 0
}
