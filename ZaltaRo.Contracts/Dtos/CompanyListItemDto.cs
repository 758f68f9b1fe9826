namespace ZaltaRo.Contracts.Dtos;

/// <summary>Строка в общем списке компаний (платформа): создатель = первый РП.</summary>
public class CompanyListItemDto : CompanyDto
{
    /// <summary>
    /// Both director fields are nullable; a company may be listed without them.
    /// </summary>
    public string? DirectorEmail { get; init; }
    public string? DirectorFullName { get; init; }
}
