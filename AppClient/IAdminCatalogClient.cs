/*
 * Declares the admin-side operations for a four-level catalog of categories, brands, models and
 * membranes. Each level has the same create, update, delete and visibility shape. Create calls
 * return the new item's DTO inside a Result. Updates, deletes and visibility changes report only a
 * boolean Result, so a caller that needs the changed item must read it again through some other
 * call. After creation, items are addressed by integer id.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IAdminCatalogClient
    {
        Task<Result<LecaloCategoryDto>> CreateCategory(CreateLecaloCategoryRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> UpdateCategory(int id, UpdateLecaloCategoryRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> DeleteCategory(int id, CancellationToken cancellationToken = default);

        Task<Result<LecaloBrandDto>> CreateBrand(CreateLecaloBrandRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> UpdateBrand(int id, UpdateLecaloBrandRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> DeleteBrand(int id, CancellationToken cancellationToken = default);

        Task<Result<LecaloModelDto>> CreateModel(CreateLecaloModelRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> UpdateModel(int id, UpdateLecaloModelRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> DeleteModel(int id, CancellationToken cancellationToken = default);

        Task<Result<LecaloMembraneDto>> CreateMembrane(CreateLecaloMembraneRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> UpdateMembrane(int id, UpdateLecaloMembraneRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> DeleteMembrane(int id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Visibility is changed through these separate calls rather than through the update
        /// requests, and each call takes the desired state as a flag instead of toggling it.
        /// </summary>
        Task<Result<bool>> SetCategoryVisibility(int id, bool isVisible, CancellationToken cancellationToken = default);
        Task<Result<bool>> SetBrandVisibility(int id, bool isVisible, CancellationToken cancellationToken = default);
        Task<Result<bool>> SetModelVisibility(int id, bool isVisible, CancellationToken cancellationToken = default);
        Task<Result<bool>> SetMembraneVisibility(int id, bool isVisible, CancellationToken cancellationToken = default);
    }
}
