namespace ZaltaRo.Contracts.Requests;

/// <summary>Данные о клиентской ошибке: <c>Message</c> — текст ошибки; остальные поля необязательны и служат для диагностики.</summary>
public class RecordClientErrorRequest
{
    /// <summary>
    /// The only field expected from every sender; the nullable fields may be left out.
    /// </summary>
    public string Message { get; set; } = string.Empty;

    public string? ExceptionType { get; set; }

    public string? StackTrace { get; set; }

    public string? Route { get; set; }

    public string? ComponentType { get; set; }

    public string? UserAgent { get; set; }

    public string? AppVersion { get; set; }
}
