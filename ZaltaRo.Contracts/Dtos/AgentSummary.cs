namespace ZaltaRo.Contracts.Dtos;

/// <summary>Краткое описание агента для списка (ZaltaRo.Client.Host).</summary>
public class AgentSummary
{
    /// <summary>
    /// AgentSummary fields are set once at creation (init); a changed agent means a new instance.
    /// </summary>
    public int Id { get; init; }

    public int OwnerUserId { get; init; }

    /// <summary>Стабильный экземпляр агента (заполняется из heartbeat).</summary>
    public Guid AppInstanceId { get; init; }

    public string MachineName { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string AppVersion { get; init; } = string.Empty;

    /// <summary>
    /// IsOnline is a separate flag and is not worked out from LastSeenAt in this type.
    /// </summary>
    public bool IsOnline { get; init; }

    /// <summary>Локация последнего ping (Completed), если есть. Используется на бэкенде для фильтрации выбора агента.</summary>
    public int? LocationId { get; init; }
    /// <summary>
    /// LocationName goes with LocationId and is null whenever the agent has no completed ping.
    /// </summary>
    public string? LocationName { get; init; }

    /// <summary>Время последнего Completed ping для этого агента.</summary>
    public DateTime? LastSeenAt { get; init; }

    /// <summary>
    /// Отображаемое имя владельца агента (если доступно).
    /// </summary>
    public string? OwnerDisplayName { get; init; }
}
