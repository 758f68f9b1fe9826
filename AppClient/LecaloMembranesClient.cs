/*
 * Reads lecalo membranes through ApiClient.Request: a paged list for one model, or a single
 * membrane's details by id. Both methods return bare DTOs without a Result wrapper.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

namespace AppClient;

public class LecaloMembranesClient : ILecaloMembranesClient
{
    private ApiClient _client;

    public LecaloMembranesClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<PagedResult<LecaloMembraneDto>> GetMembranesByModelId(
        int modelId,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // Only paging goes into the query, with defaults of page 1 and 10 items. The model id is
        // part of the route.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        return await _client.Request<Dictionary<string, object>, PagedResult<LecaloMembraneDto>>(
            MethodEnum.Get,
            $"api/lecalo-membrane/by-model/{modelId}",
            queryParams,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// Returns the detail DTO rather than the list DTO used by GetMembranesByModelId, and passes
    /// null as the query.
    /// </summary>
    public async Task<LecaloMembraneDetailDto> GetMembraneById(int id, CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, LecaloMembraneDetailDto>(
            MethodEnum.Get,
            $"api/lecalo-membrane/{id}",
            null,
            cancellationToken: cancellationToken
        );
    }
}
