using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

using System.Collections.Generic;
using System.Text.Json;

namespace AppClient;

/// <summary>
/// Read-only client for template categories.
/// </summary>
public class LecaloCategoriesClient : ILecaloCategoriesClient
{
    private ApiClient _appBaseclient;

    public LecaloCategoriesClient(ApiClient client)
    {
        _appBaseclient = client;
    }

    public async Task<PagedResult<LecaloCategoryDto>> GetCategories(
        string? searchTerm = null,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // searchTerm is added even when it is null; how a null value is sent depends on how
        // ApiClient turns the dictionary into a query string.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(searchTerm), searchTerm },
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        var result = await _appBaseclient.Request<Dictionary<string, object>, PagedResult<LecaloCategoryDto>>(
            MethodEnum.Get,
            "api/lecalo-category",
            queryParams,
            cancellationToken: cancellationToken
        );

        return result;
    }

    /// <summary>
    /// Returns the bare DTO rather than a Result, so failures surface however ApiClient reports
    /// them for this call.
    /// </summary>
    public async Task<LecaloCategoryDto> GetCategoryById(int id, CancellationToken cancellationToken = default)
    {
        var result = await _appBaseclient.Request<Dictionary<string, object>, LecaloCategoryDto>(
            MethodEnum.Get,
            $"api/lecalo-category/{id}",
            null,
            cancellationToken: cancellationToken
        );

        return result;
    }
}
