/*
 * API key metadata and the request that creates a key; both carry permission names as strings.
 */
namespace ZaltaRo.Contracts.Dtos;

/// <summary>
/// Key metadata; the secret itself is only in CreateUserApiKeyResultDto.
/// </summary>
public class UserApiKeyDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string KeyPrefix { get; set; } = string.Empty;
    public IReadOnlyList<string> Permissions { get; set; } = Array.Empty<string>();
    public DateTime CreatedAt { get; set; }
}

public class CreateUserApiKeyRequest
{
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty array when not given.
    /// </summary>
    public IReadOnlyList<string> Permissions { get; set; } = Array.Empty<string>();
}
