namespace ZaltaRo.Contracts.Dtos;

/// <summary>Результат проверки связности: команда ping выполнена на агенте (клиентском ПК ZaltaRo.Client.Host).</summary>
public class AgentPingResultDto
{
    /// <summary>True, если ping на агенте отработал успешно.</summary>
    public bool Success { get; init; }

    /// <summary>Время отклика в мс (если успех).</summary>
    public long? RoundTripMs { get; init; }

    /// <summary>Текст для отчёта и логов.</summary>
    public string DisplayText { get; init; } = string.Empty;
}
