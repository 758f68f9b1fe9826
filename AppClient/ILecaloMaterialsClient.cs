using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

/// <summary>
/// GetList returns a bare List, while the admin calls wrap their results in Result; handle errors
/// differently for each.
/// </summary>
public interface ILecaloMaterialsClient
{
    /// <summary>
    /// Gets all materials (simple list)
    /// </summary>
    Task<List<LecaloMaterialDto>> GetList(CancellationToken cancellationToken = default);

    /// <summary>Admin list of materials.</summary>
    Task<Result<IReadOnlyList<LecaloMaterialDto>>> GetAdminList(CancellationToken cancellationToken = default);

    /// <summary>Admin get material with legacy foil rows.</summary>
    Task<Result<LecaloMaterialDetailDto>> GetById(int id, CancellationToken cancellationToken = default);

    /// <summary>Admin create material with legacy foil rows.</summary>
    Task<Result<LecaloMaterialDetailDto>> Create(CreateLecaloMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>Admin update material with legacy foil rows.</summary>
    Task<Result<bool>> Update(int id, UpdateLecaloMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>Admin delete material.</summary>
    Task<Result<bool>> Delete(int id, CancellationToken cancellationToken = default);
}
