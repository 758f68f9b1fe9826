/*
 * Request bodies for the film product catalogue and for recording film sales at a location. Create
 * and update carry the same fields and defaults, so a change to one usually belongs in the other.
 * Sale requests share LocationId, optional identifiers and the sheet description (CutTypeId,
 * MembraneSize, Variant). Confirm and unpaid records add Amount, while reject drops it and
 * requires DefectReasonId.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Requests;

public class CreateFilmProductRequest
{
    public string? Code { get; set; }

    public string Name { get; set; } = string.Empty;

    public CutTypeId SheetSize { get; set; }

    public int? MaterialId { get; set; }

    /// <summary>
    /// Starts as an empty array, so a body that leaves this out yields an empty list rather than
    /// null.
    /// </summary>
    public IReadOnlyList<MembraneVariant> Variants { get; set; } = Array.Empty<MembraneVariant>();

    public FilmProductColor? Color { get; set; }

    public decimal BasePrice { get; set; }

    /// <summary>
    /// Defaults to "RUB", and IsActive defaults to true, when the body omits them.
    /// </summary>
    public string Currency { get; set; } = "RUB";

    public bool IsActive { get; set; } = true;

    public int SortOrder { get; set; }
}

public class UpdateFilmProductRequest
{
    public string? Code { get; set; }

    public string Name { get; set; } = string.Empty;

    public CutTypeId SheetSize { get; set; }

    public int? MaterialId { get; set; }

    /// <summary>
    /// Same defaults as in CreateFilmProductRequest: empty Variants, "RUB" and active.
    /// </summary>
    public IReadOnlyList<MembraneVariant> Variants { get; set; } = Array.Empty<MembraneVariant>();

    public FilmProductColor? Color { get; set; }

    public decimal BasePrice { get; set; }

    public string Currency { get; set; } = "RUB";

    public bool IsActive { get; set; } = true;

    public int SortOrder { get; set; }
}

public class SuggestFilmSaleRequest
{
    public int LocationId { get; set; }

    public int? MaterialId { get; set; }

    public CutTypeId CutTypeId { get; set; }

    public string? MembraneSize { get; set; }

    public MembraneVariant? Variant { get; set; }
}

public class ConfirmFilmSaleRequest
{
    public int LocationId { get; set; }

    public int? ProductId { get; set; }

    public decimal Amount { get; set; }

    public Guid? PrintJobId { get; set; }

    public Guid? AppInstanceId { get; set; }

    public string? Note { get; set; }

    public int? MaterialId { get; set; }

    public CutTypeId CutTypeId { get; set; }

    public string? MembraneSize { get; set; }

    public MembraneVariant? Variant { get; set; }
}

public class RejectFilmSaleRequest
{
    public int LocationId { get; set; }

    public int? ProductId { get; set; }

    public Guid? PrintJobId { get; set; }

    public Guid? AppInstanceId { get; set; }

    public string? Note { get; set; }

    /// <summary>
    /// Not nullable: when it is missing from the body it stays 0.
    /// </summary>
    public int DefectReasonId { get; set; }
}

/// <summary>Фиксация продажи плёнки без внесённой оплаты.</summary>
public class RecordUnpaidFilmSaleRequest
{
    public int LocationId { get; set; }

    public int? ProductId { get; set; }

    public decimal Amount { get; set; }

    public Guid? PrintJobId { get; set; }

    public Guid? AppInstanceId { get; set; }

    public string? Note { get; set; }

    public int? MaterialId { get; set; }

    public CutTypeId CutTypeId { get; set; }

    public string? MembraneSize { get; set; }

    public MembraneVariant? Variant { get; set; }
}

/// <summary>Company or location price of a film product.</summary>
public class UpsertFilmProductPriceOverrideRequest
{
    /// <summary>
    /// Holds only the product and the price; which company or location the price applies to is not
    /// part of this body.
    /// </summary>
    public int ProductId { get; set; }
    public decimal Price { get; set; }
}
