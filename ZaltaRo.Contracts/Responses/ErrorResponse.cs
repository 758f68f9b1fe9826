namespace ZaltaRo.Contracts.Responses;

/// <summary>
/// Плоские ответы ошибок и ошибок валидации (не ProblemDetails).
/// </summary>
public class ErrorResponse
{
    /// <summary>
    /// Builds the list-style error; ValidationErrors stays null on this path.
    /// </summary>
    public static ErrorResponse FromResult(int status, string title, string detail, string[] errors)
    {
        return new ErrorResponse
            {
                Status = status,
                Title = title,
                Detail = detail,
                Errors = errors
            };
    }

    /// <summary>Запрос некорректен (400).</summary>
    public static ErrorResponse BadRequest(string[] errors, string detail = "One or more errors occurred.")
        => FromResult(400, "Bad Request", detail, errors);

    /// <summary>Сущность не найдена (404).</summary>
    public static ErrorResponse NotFound(string[] errors, string detail = "Resource not found.")
        => FromResult(404, "Not Found", detail, errors);

    /// <summary>Не авторизован (401).</summary>
    public static ErrorResponse Unauthorized(string[] errors = null!, string detail = "Unauthorized.")
        => FromResult(401, "Unauthorized", detail, errors ?? []);

    /// <summary>Плоский ответ с ошибками по полям. Не RFC 7807.</summary>
    public static ErrorResponse Validation(int status, string title, string detail, IDictionary<string, string[]> validationErrors)
        => new()
        {
            Status = status,
            Title = title,
            Detail = detail,
            ValidationErrors = new Dictionary<string, string[]>(validationErrors)
        };

    /// <summary>
    /// Mirrors the HTTP status code chosen by the factory methods, such as 400, 401 or 404.
    /// </summary>
    public int Status { get; init; }

    public string Title { get; init; } = string.Empty;

    public string Detail { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to an empty array so serialized output never carries null here; Unauthorized also
    /// replaces a null argument with [].
    /// </summary>
    public string[] Errors { get; init; } = [];

    /// <summary>Ненулевой — ошибки по полям; в этом случае <see cref="Errors"/> пусты.</summary>
    public Dictionary<string, string[]>? ValidationErrors { get; init; }
}
