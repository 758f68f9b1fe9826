namespace ZaltaRo.Contracts.Enums;

/// <summary>Colour of a film product.</summary>
public enum FilmProductColor
{
    /// <summary>
    /// Starts at 1; zero means no colour was chosen.
    /// </summary>
    Blue = 1,
    Green = 2,
    Red = 3,
    Yellow = 4,
    Black = 5,
    Gray = 6,
    DarkBlue = 7,
    Purple = 8,
    Orange = 9
}
