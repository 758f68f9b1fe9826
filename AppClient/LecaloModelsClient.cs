/*
 * Pages through lecalo models through ApiClient.Request in two ways. GetModels sends every filter
 * as query values, while GetModelsByBrandId puts the brand in the route and sends only paging.
 * Both return the deserialized PagedResult directly, without a Result wrapper.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

namespace AppClient;

public class LecaloModelsClient : ILecaloModelsClient
{
    private ApiClient _client;

    public LecaloModelsClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<PagedResult<LecaloModelDto>> GetModels(
        string? name = null,
        int? categoryId = null,
        int? brandId = null,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // All five entries are always added, so name, categoryId and brandId are present even when
        // they are null. How a null value is sent is left to ApiClient.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(name), name },
            { nameof(categoryId), categoryId },
            { nameof(brandId), brandId },
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        return await _client.Request<Dictionary<string, object>, PagedResult<LecaloModelDto>>(
            MethodEnum.Get,
            "api/lecalo-model",
            queryParams,
            cancellationToken: cancellationToken
        );
    }

    public async Task<PagedResult<LecaloModelDto>> GetModelsByBrandId(
        int brandId,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // The brand id goes into the route here, so only paging travels in the query, unlike the
        // brandId query value in GetModels.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        return await _client.Request<Dictionary<string, object>, PagedResult<LecaloModelDto>>(
            MethodEnum.Get,
            $"api/lecalo-model/by-brand/{brandId}",
            queryParams,
            cancellationToken: cancellationToken
        );
    }
}
