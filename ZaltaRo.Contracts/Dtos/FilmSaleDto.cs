/*
 * A film sale tied to a location, with optional product, print job and defect reason ids; Status
 * holds its state.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

/// <summary>A recorded film sale: confirmed, rejected or unpaid.</summary>
public class FilmSaleDto
{
    public int Id { get; set; }
    public int LocationId { get; set; }
    public int? ProductId { get; set; }
    public decimal Amount { get; set; }
    public FilmSaleStatus Status { get; set; }
    public Guid? PrintJobId { get; set; }
    public int? DefectReasonId { get; set; }
    public string? Note { get; set; }
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// Nullable, unlike CreatedAt, so it may be absent.
    /// </summary>
    public DateTime? ConfirmedAt { get; set; }
}
