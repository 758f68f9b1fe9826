/*
 * Client for lecalo materials over ApiClient.Request. It serves one public list route and a set of
 * admin CRUD routes. The public list returns a plain List, while every admin call returns its
 * payload inside a Result. Ids travel in the route, and create and update send their request
 * object as the body.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class LecaloMaterialsClient : ILecaloMaterialsClient
{
    private ApiClient _client;

    public LecaloMaterialsClient(ApiClient client)
    {
        _client = client;
    }

    /// <summary>
    /// The public route returns a bare list, so this method has no success flag for callers to
    /// check.
    /// </summary>
    public async Task<List<LecaloMaterialDto>> GetList(CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, List<LecaloMaterialDto>>(
            MethodEnum.Get,
            "api/lecalo-material",
            null,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// The admin list uses a separate route from GetList and wraps the same DTO type in a Result.
    /// </summary>
    public Task<Result<IReadOnlyList<LecaloMaterialDto>>> GetAdminList(CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<IReadOnlyList<LecaloMaterialDto>>>(
            MethodEnum.Get,
            "api/admin/lecalo-materials",
            null,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// Returns the detail DTO rather than the list DTO used by both list calls.
    /// </summary>
    public Task<Result<LecaloMaterialDetailDto>> GetById(int id, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<LecaloMaterialDetailDto>>(
            MethodEnum.Get,
            $"api/admin/lecalo-materials/{id}",
            null,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// Create returns the full detail DTO of the new material, while Update and Delete return only
    /// a boolean Result.
    /// </summary>
    public Task<Result<LecaloMaterialDetailDto>> Create(CreateLecaloMaterialRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<LecaloMaterialDetailDto>>(
            MethodEnum.Post,
            "api/admin/lecalo-materials",
            body: request,
            cancellationToken: cancellationToken
        );
    }

    public Task<Result<bool>> Update(int id, UpdateLecaloMaterialRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/lecalo-materials/{id}",
            body: request,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// Null is passed positionally as the query, and the DELETE carries no body.
    /// </summary>
    public Task<Result<bool>> Delete(int id, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/lecalo-materials/{id}",
            null,
            cancellationToken: cancellationToken
        );
    }
}
