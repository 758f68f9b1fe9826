using ZaltaRo.Contracts.AgentCommands.Commands.PrintLecaloFile;
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Requests;

/// <summary>Создание задания для агента печати.</summary>
public class CreatePrintJobRequest
{
    /// <summary>Идентификатор запущенного экземпляра клиента агента.</summary>
    public Guid AppInstanceId { get; set; }

    /// <summary>
    /// Initialized to an empty request so the property is never null after construction.
    /// </summary>
    public PrintLecaloFileRequest PrintRequest { get; set; } = new();

    /// <summary>Происхождение/инициатор раскроя.</summary>
    public PrintEventSource Source { get; set; }
}
