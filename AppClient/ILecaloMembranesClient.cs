using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient;

/// <summary>
/// The detail fetch returns a richer DTO than the paged list items.
/// </summary>
public interface ILecaloMembranesClient
{
    /// <summary>
    /// Gets membranes by model ID
    /// </summary>
    Task<PagedResult<LecaloMembraneDto>> GetMembranesByModelId(int modelId, int pageNumber = 1, int pageSize = 10, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets membrane by ID
    /// </summary>
    Task<LecaloMembraneDetailDto> GetMembraneById(int id, CancellationToken cancellationToken = default);
}
