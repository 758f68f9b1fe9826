using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Requests;

/// <summary>Запись о раскрое с указанием источника <see cref="Source"/>.</summary>
public class RecordPrintEventRequest
{
    /// <summary>Экземпляр клиента, отправившего запись (необязательно).</summary>
    public Guid? AppInstanceId { get; set; }

    /// <summary>Филиал (необязательно).</summary>
    public int? LocationId { get; set; }

    /// <summary>Результат раскроя.</summary>
    public PrintEventOutcome Outcome { get; set; }

    /// <summary>Текст ошибки/исключения с агента или UI.</summary>
    public string? ErrorMessage { get; set; }

    /// <summary>Код причины.</summary>
    public string? ReasonCode { get; set; }

    /// <summary>PK из таблицы <c>LecaloMembranes</c>.</summary>
    public int MembraneId { get; set; }

    /// <summary>Размер листа.</summary>
    public CutTypeId CutTypeId { get; set; }

    /// <summary>PK из таблицы <c>LecaloMaterials</c>.</summary>
    public int? MaterialId { get; set; }

    /// <summary>Название мембраны для истории.</summary>
    public string? MembraneName { get; set; }

    /// <summary>Название материала для истории.</summary>
    public string? MaterialName { get; set; }

    /// <summary>Название модели.</summary>
    public string? ModelName { get; set; }

    /// <summary>Источник записи: <see cref="PrintEventSource.Web"/> или <see cref="PrintEventSource.Agent"/>.</summary>
    public PrintEventSource Source { get; set; } = PrintEventSource.Agent;

    /// <summary>Причина брака.</summary>
    public int? DefectReasonId { get; set; }

    /// <summary>Начало раскроя.</summary>
    public DateTime? StartedAt { get; set; }

    /// <summary>Конец раскроя.</summary>
    public DateTime? CompletedAt { get; set; }
}
