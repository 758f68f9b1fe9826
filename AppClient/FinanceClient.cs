/*
 * Typed wrapper over ApiClient.Request for film products, price overrides, sales and revenue
 * reporting. Each method maps one call to one HTTP verb and route, passing an optional query
 * dictionary or a request body, and returns the response deserialized as the stated Result type.
 * Admin-wide products use api/admin/film-products, while company products, prices, sales and
 * revenue use api/finance routes. Optional filters are added only when the caller supplies them,
 * and a filter set with no entries is passed as null rather than as an empty dictionary.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class FinanceClient : IFinanceClient
{
    private readonly ApiClient _client;

    public FinanceClient(ApiClient client)
    {
        _client = client;
    }

    // Admin film products
    public Task<Result<IReadOnlyList<FilmProductListItemDto>>> GetFilmProducts(bool? activeOnly = null, CancellationToken cancellationToken = default)
    {
        // A flag is put into the query only when it is supplied: activeOnly = false gives a
        // dictionary holding activeOnly = false, while null passes null as the query.
        var queryParams = activeOnly.HasValue
            ? new Dictionary<string, object> { ["activeOnly"] = activeOnly.Value }
            : null;
        // The first type argument is the query type. It stays Dictionary<string, object> even in
        // calls that send no query at all.
        return _client.Request<Dictionary<string, object>, Result<IReadOnlyList<FilmProductListItemDto>>>(
            MethodEnum.Get, "api/admin/film-products", queryParams, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// The id goes into the route, and the call sends no query and no body.
    /// </summary>
    public Task<Result<FilmProductDto>> GetFilmProduct(int id, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<FilmProductDto>>(
            MethodEnum.Get, $"api/admin/film-products/{id}", cancellationToken: cancellationToken);
    }

    /// <summary>
    /// The request object travels as the body, and the created product comes back inside the
    /// Result.
    /// </summary>
    public Task<Result<FilmProductDto>> CreateFilmProduct(CreateFilmProductRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<FilmProductDto>>(
            MethodEnum.Post, "api/admin/film-products", body: request, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Update and delete return only a boolean Result, not the changed product.
    /// </summary>
    public Task<Result<bool>> UpdateFilmProduct(int id, UpdateFilmProductRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put, $"api/admin/film-products/{id}", body: request, cancellationToken: cancellationToken);
    }

    public Task<Result<bool>> DeleteFilmProduct(int id, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete, $"api/admin/film-products/{id}", cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Posts with no body, so the id in the route is the only input.
    /// </summary>
    public Task<Result<bool>> MakeFilmProductGlobal(int id, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Post, $"api/admin/film-products/{id}/make-global", cancellationToken: cancellationToken);
    }

    // Company film products
    public Task<Result<IReadOnlyList<FilmProductListItemDto>>> GetCompanyFilmProducts(bool? activeOnly = null, CancellationToken cancellationToken = default)
    {
        // Same optional activeOnly handling as GetFilmProducts, but against the company-scoped
        // route.
        var queryParams = activeOnly.HasValue
            ? new Dictionary<string, object> { ["activeOnly"] = activeOnly.Value }
            : null;
        return _client.Request<Dictionary<string, object>, Result<IReadOnlyList<FilmProductListItemDto>>>(
            MethodEnum.Get, "api/finance/company-products", queryParams, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Company products reuse the same create and update request types as the admin routes.
    /// </summary>
    public Task<Result<FilmProductDto>> CreateCompanyFilmProduct(CreateFilmProductRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<FilmProductDto>>(
            MethodEnum.Post, "api/finance/company-products", body: request, cancellationToken: cancellationToken);
    }

    public Task<Result<bool>> UpdateCompanyFilmProduct(int id, UpdateFilmProductRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put, $"api/finance/company-products/{id}", body: request, cancellationToken: cancellationToken);
    }

    public Task<Result<bool>> DeleteCompanyFilmProduct(int id, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete, $"api/finance/company-products/{id}", cancellationToken: cancellationToken);
    }

    // Prices
    public Task<Result<IReadOnlyList<ResolvedFilmProductPriceDto>>> GetResolvedPrices(int? companyId = null, int? locationId = null, CancellationToken cancellationToken = default)
    {
        // Each id is added only when it has a value. For example, companyId = 5 with locationId
        // null gives a dictionary holding only companyId = 5. When both are null, the empty
        // dictionary is replaced by null below.
        var queryParams = new Dictionary<string, object>();
        if (companyId.HasValue) queryParams["companyId"] = companyId.Value;
        if (locationId.HasValue) queryParams["locationId"] = locationId.Value;
        return _client.Request<Dictionary<string, object>, Result<IReadOnlyList<ResolvedFilmProductPriceDto>>>(
            MethodEnum.Get, "api/finance/prices", queryParams.Count > 0 ? queryParams : null, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// The company override is a PUT with no id in the route. The location override puts the
    /// location id in the route and sends the same request type.
    /// </summary>
    public Task<Result<bool>> UpsertCompanyPrice(UpsertFilmProductPriceOverrideRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put, "api/finance/prices/company", body: request, cancellationToken: cancellationToken);
    }

    public Task<Result<bool>> UpsertLocationPrice(int locationId, UpsertFilmProductPriceOverrideRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put, $"api/finance/prices/location/{locationId}", body: request, cancellationToken: cancellationToken);
    }

    // Sales
    public Task<Result<FilmSaleSuggestionDto>> SuggestSale(SuggestFilmSaleRequest request, CancellationToken cancellationToken = default)
    {
        // Suggest, confirm and reject each post their own request type to their own route. Confirm
        // and reject both return a FilmSaleDto.
        return _client.Request<Dictionary<string, object>, Result<FilmSaleSuggestionDto>>(
            MethodEnum.Post, "api/finance/sales/suggest", body: request, cancellationToken: cancellationToken);
    }

    public Task<Result<FilmSaleDto>> ConfirmSale(ConfirmFilmSaleRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<FilmSaleDto>>(
            MethodEnum.Post, "api/finance/sales/confirm", body: request, cancellationToken: cancellationToken);
    }

    public Task<Result<FilmSaleDto>> RejectSale(RejectFilmSaleRequest request, CancellationToken cancellationToken = default)
    {
        return _client.Request<Dictionary<string, object>, Result<FilmSaleDto>>(
            MethodEnum.Post, "api/finance/sales/reject", body: request, cancellationToken: cancellationToken);
    }

    // Sales — unpaid
    public Task<Result<FilmSaleDto>> RecordUnpaidSale(RecordUnpaidFilmSaleRequest request, CancellationToken cancellationToken = default)
    {
        // Unpaid sales use a separate route and request type but return the same FilmSaleDto
        // shape.
        return _client.Request<Dictionary<string, object>, Result<FilmSaleDto>>(
            MethodEnum.Post, "api/finance/sales/unpaid", body: request, cancellationToken: cancellationToken);
    }

    // Reporting
    public Task<Result<FilmRevenueSummaryDto>> GetRevenue(DateTime? from = null, DateTime? to = null, int? locationId = null, CancellationToken cancellationToken = default)
    {
        // Same conditional filling as GetResolvedPrices: only supplied filters are added, and an
        // empty dictionary is sent as null.
        var queryParams = new Dictionary<string, object>();
        // Dates are sent as strings in the round-trip "O" format, which keeps fractional seconds.
        // For UTC or local values it also carries the zone, so the DateTime Kind of the argument
        // changes the text that is sent.
        if (from.HasValue) queryParams["from"] = from.Value.ToString("O");
        if (to.HasValue) queryParams["to"] = to.Value.ToString("O");
        if (locationId.HasValue) queryParams["locationId"] = locationId.Value;
        return _client.Request<Dictionary<string, object>, Result<FilmRevenueSummaryDto>>(
            MethodEnum.Get, "api/finance/revenue", queryParams.Count > 0 ? queryParams : null, cancellationToken: cancellationToken);
    }
}
