namespace ZaltaRo.Contracts.Dtos;

/// <summary>Публичная проверка ссылки приглашения (без авторизации).</summary>
public class InvitePreviewDto
{
    /// <summary>
    /// Email and company name only, so the public preview reveals nothing else.
    /// </summary>
    public string Email { get; init; } = string.Empty;
    public string? CompanyName { get; init; }
}
