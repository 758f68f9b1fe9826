namespace ZaltaRo.Contracts.Enums;

/// <summary>Status of a single sale row.</summary>
public enum FilmSaleStatus
{
    /// <summary>Sale confirmed.</summary>
    Confirmed = 0,
    /// <summary>Sale rejected.</summary>
    Rejected = 1,
    /// <summary>Sale recorded without payment.</summary>
    Unpaid = 2
}
