namespace ZaltaRo.Contracts.Dtos;

/// <summary>
/// Returned once when a key is created.
/// </summary>
public class CreateUserApiKeyResultDto
{
    /// <summary>Метаданные ключа для UI.</summary>
    public UserApiKeyDto Key { get; set; } = null!;

    /// <summary>Полный секрет; показывается только в ответе создания.</summary>
    public string ApiKey { get; set; } = string.Empty;
}
