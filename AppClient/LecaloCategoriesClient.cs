/*
 * Reads lecalo categories through ApiClient.Request: a filtered, paged list, or a single category
 * by id. Both methods return bare DTOs rather than Result wrappers.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

namespace AppClient;

public class LecaloCategoriesClient : ILecaloCategoriesClient
{
    private ApiClient _client;

    public LecaloCategoriesClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<PagedResult<LecaloCategoryDto>> GetCategories(
        string? searchTerm = null,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // searchTerm is always added, even when it is null; how a null value is sent is left to
        // ApiClient. The keys follow the parameter names through nameof.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(searchTerm), searchTerm },
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        return await _client.Request<Dictionary<string, object>, PagedResult<LecaloCategoryDto>>(
            MethodEnum.Get,
            "api/lecalo-category",
            queryParams,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// The id is carried in the route, and null is passed as the query.
    /// </summary>
    public async Task<LecaloCategoryDto> GetCategoryById(int id, CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, LecaloCategoryDto>(
            MethodEnum.Get,
            $"api/lecalo-category/{id}",
            null,
            cancellationToken: cancellationToken
        );
    }
}
