namespace ZaltaRo.Contracts.Models;

/// <summary>
/// One page of a list endpoint: its items, the total count of all items, and the page asked for.
/// </summary>
public class PagedResult<T>
{
    public IReadOnlyList<T> Items { get; set; } = Array.Empty<T>();
    public int TotalCount { get; set; }
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
}
