/*
 * Gets one page of lecalo brands for a category through ApiClient.Request and returns the
 * deserialized PagedResult directly, without a Result wrapper.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

namespace AppClient;

public class LecaloBrandsClient : ILecaloBrandsClient
{
    private ApiClient _client;

    public LecaloBrandsClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<PagedResult<LecaloBrandDto>> GetBrandsByCategoryId(
        int categoryId,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // The keys come from nameof, so renaming either parameter also renames its query key. The
        // category id goes into the route, not the query.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        return await _client.Request<Dictionary<string, object>, PagedResult<LecaloBrandDto>>(
            MethodEnum.Get,
            $"api/lecalo-brand/by-category/{categoryId}",
            queryParams,
            cancellationToken: cancellationToken
        );
    }
}
