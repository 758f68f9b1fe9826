namespace ZaltaRo.Contracts.Requests;

/// <summary>
/// Обновление сессии агента: <see cref="RefreshToken"/> и <see cref="AppInstanceId"/> экземпляра клиента.
/// </summary>
public class AgentRefreshRequest
{
    /// <summary>
    /// Must be sent together with AppInstanceId, because the token is tied to that client instance.
    /// </summary>
    public string RefreshToken { get; set; } = string.Empty;

    /// <summary>GUID экземпляра клиента, с которым связан refresh-токен.</summary>
    public Guid AppInstanceId { get; set; }
}
