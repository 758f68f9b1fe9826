namespace ZaltaRo.Contracts.Requests;

/// <summary>Контекст экземпляра клиента агента.</summary>
public class GetAgentMeRequest
{
    /// <summary>
    /// Identifies the running agent client instance whose context is requested.
    /// </summary>
    public Guid AppInstanceId { get; set; }
}
