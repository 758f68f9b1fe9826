/*
 * Holds one row of a client error list: when the error was raised, the optional reporting user,
 * the exception details and the client environment, all with public setters.
 */
namespace ZaltaRo.Contracts.Dtos;

public class ClientErrorListItemDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public int? UserId { get; set; }
    public string? UserEmail { get; set; }
    public string? UserFullName { get; set; }
    public string Message { get; set; } = string.Empty;
    public string? ExceptionType { get; set; }
    public string? StackTrace { get; set; }
    public string? Route { get; set; }
    public string? ComponentType { get; set; }
    public string? UserAgent { get; set; }
    public string? AppVersion { get; set; }
}
