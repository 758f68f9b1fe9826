/*
 * Invitation of an email to a company and optional location, with an expiry time and a nullable
 * acceptance time.
 */
namespace ZaltaRo.Contracts.Dtos;

public class UserInvitationDto
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? LocationId { get; init; }
    public string Email { get; init; } = string.Empty;
    public DateTime ExpiresAt { get; init; }
    public DateTime? AcceptedAt { get; init; }
}
