using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Constants;

/// <summary>
/// Отображение пресетов отчётной печати (плёнка ≠ реальный id материала из LECALO).
/// Общие значения для web-модуля аналитики и внешнего API.
/// </summary>
public static class PrintAnalyticsLabels
{
    /// <summary>Пресет агента: тестовая печать без плёнки в печатающем устройстве.</summary>
    public const string NoMaterial = "Без материала";

    /// <summary>Нет ни локации, ни названия для агрегации по точкам.</summary>
    public const string NoLocation = "Без локации";

    /// <summary>
    /// The aliases are compared ignoring case after trimming, so the two "не выбрано" spellings
    /// overlap.
    /// </summary>
    private static readonly string[] NoMaterialAliases =
    [
        NoMaterial,
        "Не выбрано",
        "не выбрано",
        "—",
        "-"
    ];

    /// <summary>
    /// Название материала для API и отчётов; для пресета «Без материала» и пустого id — null.
    /// </summary>
    public static string? NormalizeMaterialName(int? materialId, string? materialName)
    {
        // The id is only checked for presence; its value is never used.
        if (materialId is not { })
            return null;

        if (string.IsNullOrWhiteSpace(materialName))
            return null;

        // Example: "  Матовая " becomes "Матовая", while " - " becomes null.
        var name = materialName.Trim();
        return IsNoMaterialAlias(name) ? null : name;
    }

    /// <summary>Текст для UI: материал либо «Без материала».</summary>
    public static string MaterialDisplayName(int? materialId, string? materialName)
    {
        // Same rules as NormalizeMaterialName, but it falls back to NoMaterial instead of null.
        if (materialId is not { })
            return NoMaterial;

        if (string.IsNullOrWhiteSpace(materialName) || IsNoMaterialAlias(materialName.Trim()))
            return NoMaterial;

        return materialName.Trim();
    }

    private static bool IsNoMaterialAlias(string value) =>
        NoMaterialAliases.Contains(value, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Display order: full name, then email, then a dash.
    /// </summary>
    public static string UserDisplayName(string? firstName, string? lastName, string? email)
    {
        // Trimming the joined string drops the middle space when a part is missing. For example,
        // (null, "Ivanov") gives "Ivanov".
        var full = $"{firstName?.Trim()} {lastName?.Trim()}".Trim();
        if (!string.IsNullOrEmpty(full))
            return full;
        if (!string.IsNullOrWhiteSpace(email))
            return email.Trim();
        return "—";
    }

    /// <summary>Русское имя канала отправки для списков и графиков.</summary>
    public static string SourceDisplayName(PrintEventSource source) => source switch
    {
        PrintEventSource.Web => "Веб",
        PrintEventSource.Agent => "Агент",
        PrintEventSource.ExternalApi => "Внешний API",
        _ => source.ToString()
    };
}
