using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient;

/// <summary>
/// Paging is 1-based, with 10 items per page by default.
/// </summary>
public interface ILecaloBrandsClient
{
    /// <summary>
    /// Gets brands by category ID
    /// </summary>
    Task<PagedResult<LecaloBrandDto>> GetBrandsByCategoryId(int categoryId, int pageNumber = 1, int pageSize = 10, CancellationToken cancellationToken = default);
}
