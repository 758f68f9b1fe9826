namespace ZaltaRo.Contracts.Requests;

/// <summary>Контекст экземпляра клиента агента. <see cref="AppInstanceId"/> — GUID запущенного клиента агента.</summary>
public class GetCurrentTokenRequest
{
    /// <summary>
    /// GUID of the agent client instance whose current token is requested.
    /// </summary>
    public Guid AppInstanceId { get; set; }
}
