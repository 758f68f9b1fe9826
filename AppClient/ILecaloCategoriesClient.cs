using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient;

/// <summary>
/// Lookup by id returns the DTO directly instead of a Result wrapper, unlike the admin clients.
/// </summary>
public interface ILecaloCategoriesClient
{
    /// <summary>
    /// Gets categories with optional search
    /// </summary>
    Task<PagedResult<LecaloCategoryDto>> GetCategories(string? searchTerm = null, int pageNumber = 1, int pageSize = 10, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets category by ID
    /// </summary>
    Task<LecaloCategoryDto> GetCategoryById(int id, CancellationToken cancellationToken = default);
}
