namespace ZaltaRo.Contracts.Enums;

/// <summary>Level at which a film product price is overridden.</summary>
public enum FilmPriceOverrideScope
{
    /// <summary>
    /// Company applies to all of its locations unless a Location override exists.
    /// </summary>
    Company = 0,
    Location = 1
}
