/*
 * Holds the film sales revenue report: overall totals, breakdowns by location, product and user,
 * and a list of recent sales. Each breakdown is a list of CountByNameAmountDto rows carrying a
 * name, a sale count and a sum.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

/// <summary>Сводка выручки по продажам плёнки (по локациям, продуктам и пользователям).</summary>
public class FilmRevenueSummaryDto
{
    /// <summary>
    /// The confirmed and unpaid counts and sums are separate fields; this type does not relate them
    /// to TotalRevenue.
    /// </summary>
    public decimal TotalRevenue { get; set; }
    public int ConfirmedSalesCount { get; set; }
    public int UnpaidSalesCount { get; set; }
    public decimal UnpaidAmount { get; set; }
    public IReadOnlyList<CountByNameAmountDto> ByLocation { get; set; } = Array.Empty<CountByNameAmountDto>();
    public IReadOnlyList<CountByNameAmountDto> ByProduct { get; set; } = Array.Empty<CountByNameAmountDto>();
    public IReadOnlyList<CountByNameAmountDto> ByUser { get; set; } = Array.Empty<CountByNameAmountDto>();
    /// <summary>
    /// The lists default to empty arrays, so an empty report needs no null checks.
    /// </summary>
    public IReadOnlyList<FilmSaleListItemDto> RecentSales { get; set; } = Array.Empty<FilmSaleListItemDto>();
}

/// <summary>Строка списка продаж плёнки.</summary>
public class FilmSaleListItemDto
{
    public int Id { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string? LocationName { get; set; }
    public string? UserName { get; set; }
    public decimal Amount { get; set; }
    public FilmSaleStatus Status { get; set; }
    /// <summary>
    /// Null while a sale has no confirmation time.
    /// </summary>
    public DateTime? ConfirmedAt { get; set; }
}

/// <summary>Строка разбивки выручки: имя, число продаж и сумма.</summary>
public class CountByNameAmountDto
{
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
    public decimal Amount { get; set; }
}
