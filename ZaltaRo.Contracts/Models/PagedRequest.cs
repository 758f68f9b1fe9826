/*
 * Paging and sorting options: PageSize defaults to 10 and PageIndex to zero.
 */
namespace ZaltaRo.Contracts.Models;

public class PagedRequest
{
    public int PageSize { get; set; } = 10;
    public int PageIndex { get; set; }
    public string? SortOrder { get; set; }
    public string? SortField { get; set; }
}
