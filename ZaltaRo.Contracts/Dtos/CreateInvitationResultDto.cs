namespace ZaltaRo.Contracts.Dtos;

/// <summary>Создание приглашения (ответ с полем <see cref="Token"/>).</summary>
public class CreateInvitationResultDto
{
    /// <summary>
    /// Set to null! here; whoever creates the result must fill it in.
    /// </summary>
    public UserInvitationDto Invitation { get; init; } = null!;
    /// <summary>
    /// The token is returned only in this creation result; UserInvitationDto has no token field.
    /// </summary>
    public string Token { get; init; } = string.Empty;
}
