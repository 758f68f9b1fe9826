namespace ZaltaRo.Contracts.Enums;

/// <summary>
/// Единый порядок строк каталога мембран в API.
/// Без вырубки, потом с вырубкой; внутри — шаблон enlarged → standard → reduced → остальное.
/// </summary>
public static class MembraneCatalogOrder
{
    /// <summary>Упорядочивает строки каталога: вариант, размер шаблона, имя, затем id (если задан).</summary>
    public static IReadOnlyList<T> Order<T>(
        IEnumerable<T> items,
        Func<T, MembraneVariant?> variantSelector,
        Func<T, MembranePatternSize?> patternSizeSelector,
        Func<T, string> nameSelector,
        Func<T, int>? idSelector = null)
    {
        // OrderBy is stable, so items equal on every key, including id when given, keep their
        // input order.
        var ordered = items
            .OrderBy(i => VariantRank(variantSelector(i)))
            .ThenBy(i => PatternSizeRank(patternSizeSelector(i)))
            .ThenBy(i => nameSelector(i) ?? string.Empty, StringComparer.OrdinalIgnoreCase);
        if (idSelector != null)
            ordered = ordered.ThenBy(i => idSelector(i));
        return ordered.ToList();
    }

    /// <summary>
    /// Null and unknown variants sort after both known variants.
    /// </summary>
    public static int VariantRank(MembraneVariant? variant)
    {
        return variant switch
        {
            MembraneVariant.NoCutout => 0,
            MembraneVariant.Cutout => 1,
            _ => 2
        };
    }

    /// <summary>
    /// Null and unknown sizes sort after Reduced.
    /// </summary>
    public static int PatternSizeRank(MembranePatternSize? size)
    {
        return size switch
        {
            MembranePatternSize.Enlarged => 0,
            MembranePatternSize.Standard => 1,
            MembranePatternSize.Reduced => 2,
            _ => 3
        };
    }
}
