namespace ZaltaRo.Contracts.Responses;

/// <summary>
/// Одноразовый код для связки клиента с веб-UI.
/// </summary>
public class WebBridgeCodeResponse
{
    /// <summary>Строка кода; не логировать.</summary>
    public string Code { get; set; } = string.Empty;
}
