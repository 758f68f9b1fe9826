/*
 * Holds the film catalog data: a full product, a list row, a price resolved against company and
 * location overrides, and a sale suggestion with its candidate prices. Global and company films
 * share these types, told apart only by CompanyId. Currency defaults to "RUB" wherever it appears.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

/// <summary>Плёнка каталога (глобальная или компании).</summary>
public class FilmProductDto
{
    public int Id { get; set; }
    public string? Code { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// The sheet size is stored as a CutTypeId value, not as dimensions.
    /// </summary>
    public CutTypeId SheetSize { get; set; }
    public int? MaterialId { get; set; }
    public string? MaterialName { get; set; }
    public FilmProductColor? Color { get; set; }
    public int? ManufacturerId { get; set; }
    /// <summary>
    /// A product can list several membrane variants; the default is an empty array, never null.
    /// </summary>
    public IReadOnlyList<MembraneVariant> Variants { get; set; } = Array.Empty<MembraneVariant>();
    public decimal BasePrice { get; set; }
    public string Currency { get; set; } = "RUB";
    public bool IsActive { get; set; }
    public int SortOrder { get; set; }
    /// <summary>null — глобальная плёнка; иначе — плёнка компании.</summary>
    public int? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    /// <summary>
    /// Read-only and derived from CompanyId, so serializers write it but cannot set it, and it
    /// tracks CompanyId.
    /// </summary>
    public bool IsGlobal => CompanyId == null;
}

/// <summary>Строка списка каталога плёнок.</summary>
public class FilmProductListItemDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public CutTypeId SheetSize { get; set; }
    public int? MaterialId { get; set; }
    public string? MaterialName { get; set; }
    public FilmProductColor? Color { get; set; }
    public IReadOnlyList<MembraneVariant> Variants { get; set; } = Array.Empty<MembraneVariant>();
    public decimal BasePrice { get; set; }
    public bool IsActive { get; set; }
    public int? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    public bool IsGlobal => CompanyId == null;
    /// <summary>
    /// Unlike IsGlobal, this flag is settable and not derived here, so whoever fills the row
    /// decides it.
    /// </summary>
    public bool IsEditable { get; set; }
}

/// <summary>Цена плёнки с учётом переопределений компании и локации.</summary>
public class ResolvedFilmProductPriceDto
{
    /// <summary>
    /// The price to charge sits next to the base price and both overrides, so a caller can show
    /// where it came from; a null override means none is set at that level.
    /// </summary>
    public decimal EffectivePrice { get; set; }
    public decimal BasePrice { get; set; }
    public decimal? CompanyOverridePrice { get; set; }
    public decimal? LocationOverridePrice { get; set; }
    public int ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public CutTypeId SheetSize { get; set; }
    public int? MaterialId { get; set; }
    public string? MaterialName { get; set; }
    public FilmProductColor? Color { get; set; }
    public IReadOnlyList<MembraneVariant> Variants { get; set; } = Array.Empty<MembraneVariant>();
    public string Currency { get; set; } = "RUB";
}

/// <summary>Предлагаемая плёнка для продажи и список кандидатов.</summary>
public class FilmSaleSuggestionDto
{
    /// <summary>
    /// Both are null when no product is suggested; EffectiveSheetSize and Candidates are still
    /// filled.
    /// </summary>
    public int? SuggestedProductId { get; set; }
    public decimal? SuggestedAmount { get; set; }
    public CutTypeId EffectiveSheetSize { get; set; }
    public string Currency { get; set; } = "RUB";
    public IReadOnlyList<ResolvedFilmProductPriceDto> Candidates { get; set; } = Array.Empty<ResolvedFilmProductPriceDto>();
}
