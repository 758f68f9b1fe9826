/*
 * Wraps the admin catalog endpoints for four kinds of lecalo entity (categories, brands, models
 * and membranes) as one-line calls on a shared ApiClient. Each kind gets the same four operations.
 * A POST to its collection path returns the created DTO. A PUT or DELETE on that path plus the
 * numeric id returns Result<bool>. A PUT on the id's /visibility sub-path sets visibility. No
 * method awaits, so each hands back the Task from ApiClient.Request as it is, and the injected
 * client is the only state the calls share.
 */
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class AdminCatalogClient : IAdminCatalogClient
{
    #region Fields

    /// <summary>
    /// The single transport for every call here. It is set once in the constructor, and every
    /// method passes it a verb, a relative path, an optional body and the token.
    /// </summary>
    private readonly ApiClient _client;

    #endregion

    #region Constructors

    /// <summary>
    /// The client is stored as given with no null check, so a null client only shows up when the
    /// first method calls Request on it.
    /// </summary>
    public AdminCatalogClient(ApiClient client) => _client = client;

    #endregion

    #region Public Methods

    /// <summary>
    /// Creation posts the request object to the collection path with no id. The reply is read as
    /// Result&lt;LecaloCategoryDto&gt;, which carries the new category, while update and delete
    /// only get Result&lt;bool&gt;.
    /// </summary>
    public Task<Result<LecaloCategoryDto>> CreateCategory(
        CreateLecaloCategoryRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<LecaloCategoryDto>>(
            MethodEnum.Post,
            "api/admin/lecalo-categories",
            body: request,
            cancellationToken: cancellationToken);

    /// <summary>
    /// The id travels only in the path, so id 7 targets "api/admin/lecalo-categories/7". The body
    /// is the update request exactly as passed, and this method adds nothing to it.
    /// </summary>
    public Task<Result<bool>> UpdateCategory(
        int id,
        UpdateLecaloCategoryRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-categories/{id}",
            body: request,
            cancellationToken: cancellationToken);

    /// <summary>
    /// Delete sends no body, only the id in the path and the token.
    /// </summary>
    public Task<Result<bool>> DeleteCategory(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/lecalo-categories/{id}",
            cancellationToken: cancellationToken);

    /// <summary>
    /// Same create pattern as CreateCategory, sent to the brands collection path and read back as a
    /// LecaloBrandDto.
    /// </summary>
    public Task<Result<LecaloBrandDto>> CreateBrand(
        CreateLecaloBrandRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<LecaloBrandDto>>(
            MethodEnum.Post,
            "api/admin/lecalo-brands",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> UpdateBrand(
        int id,
        UpdateLecaloBrandRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-brands/{id}",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> DeleteBrand(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/lecalo-brands/{id}",
            cancellationToken: cancellationToken);

    /// <summary>
    /// Same create pattern, sent to the models collection path.
    /// </summary>
    public Task<Result<LecaloModelDto>> CreateModel(
        CreateLecaloModelRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<LecaloModelDto>>(
            MethodEnum.Post,
            "api/admin/lecalo-models",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> UpdateModel(
        int id,
        UpdateLecaloModelRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-models/{id}",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> DeleteModel(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/lecalo-models/{id}",
            cancellationToken: cancellationToken);

    /// <summary>
    /// Same create pattern, sent to the membranes collection path.
    /// </summary>
    public Task<Result<LecaloMembraneDto>> CreateMembrane(
        CreateLecaloMembraneRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<LecaloMembraneDto>>(
            MethodEnum.Post,
            "api/admin/lecalo-membranes",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> UpdateMembrane(
        int id,
        UpdateLecaloMembraneRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-membranes/{id}",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> DeleteMembrane(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/lecalo-membranes/{id}",
            cancellationToken: cancellationToken);

    /// <summary>
    /// Visibility is a PUT separate from UpdateCategory. The bool is wrapped in a new
    /// SetLecaloVisibilityRequest, so SetCategoryVisibility(7, false) sends IsVisible = false to
    /// "api/admin/lecalo-categories/7/visibility" and the body carries no other field.
    /// </summary>
    public Task<Result<bool>> SetCategoryVisibility(int id, bool isVisible, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-categories/{id}/visibility",
            body: new SetLecaloVisibilityRequest { IsVisible = isVisible },
            cancellationToken: cancellationToken);

    /// <summary>
    /// Same visibility pattern as for categories, on the brand's /visibility sub-path.
    /// </summary>
    public Task<Result<bool>> SetBrandVisibility(int id, bool isVisible, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-brands/{id}/visibility",
            body: new SetLecaloVisibilityRequest { IsVisible = isVisible },
            cancellationToken: cancellationToken);

    /// <summary>
    /// Same visibility pattern, on the model's /visibility sub-path.
    /// </summary>
    public Task<Result<bool>> SetModelVisibility(int id, bool isVisible, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-models/{id}/visibility",
            body: new SetLecaloVisibilityRequest { IsVisible = isVisible },
            cancellationToken: cancellationToken);

    /// <summary>
    /// Same visibility pattern, on the membrane's /visibility sub-path.
    /// </summary>
    public Task<Result<bool>> SetMembraneVisibility(int id, bool isVisible, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-membranes/{id}/visibility",
            body: new SetLecaloVisibilityRequest { IsVisible = isVisible },
            cancellationToken: cancellationToken);

    #endregion
}
