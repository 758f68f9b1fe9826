using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient;

/// <summary>
/// The filters are optional and combine with each other; the brand-only call is a narrower form of
/// the same query.
/// </summary>
public interface ILecaloModelsClient
{
    /// <summary>
    /// Gets models with optional filtering by name, category ID, and brand ID
    /// </summary>
    Task<PagedResult<LecaloModelDto>> GetModels(string? name = null, int? categoryId = null, int? brandId = null, int pageNumber = 1, int pageSize = 10, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets models by brand ID
    /// </summary>
    Task<PagedResult<LecaloModelDto>> GetModelsByBrandId(int brandId, int pageNumber = 1, int pageSize = 10, CancellationToken cancellationToken = default);
}
