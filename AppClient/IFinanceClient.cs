/*
 * Declares the asynchronous finance calls: film product management at two scopes, price overrides,
 * the sale flow and a revenue summary. Every method wraps its payload in Result and takes an
 * optional cancellation token.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public interface IFinanceClient
{
    // ===== FilmProducts (SuperAdmin CRUD) =====
    Task<Result<IReadOnlyList<FilmProductListItemDto>>> GetFilmProducts(bool? activeOnly = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Lookup by id returns the full FilmProductDto, whereas the list calls return lighter list
    /// items.
    /// </summary>
    Task<Result<FilmProductDto>> GetFilmProduct(int id, CancellationToken cancellationToken = default);
    Task<Result<FilmProductDto>> CreateFilmProduct(CreateFilmProductRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// Update, delete and make-global report only success through Result&lt;bool&gt;, so seeing the
    /// new state takes another call such as GetFilmProduct.
    /// </summary>
    Task<Result<bool>> UpdateFilmProduct(int id, UpdateFilmProductRequest request, CancellationToken cancellationToken = default);
    Task<Result<bool>> DeleteFilmProduct(int id, CancellationToken cancellationToken = default);
    Task<Result<bool>> MakeFilmProductGlobal(int id, CancellationToken cancellationToken = default);

    // ===== FilmProducts (Operator CRUD — scoped to operator's company) =====
    Task<Result<IReadOnlyList<FilmProductListItemDto>>> GetCompanyFilmProducts(bool? activeOnly = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Takes the same request type as CreateFilmProduct but no company id, so the caller does not
    /// pass the target company.
    /// </summary>
    Task<Result<FilmProductDto>> CreateCompanyFilmProduct(CreateFilmProductRequest request, CancellationToken cancellationToken = default);
    Task<Result<bool>> UpdateCompanyFilmProduct(int id, UpdateFilmProductRequest request, CancellationToken cancellationToken = default);
    Task<Result<bool>> DeleteCompanyFilmProduct(int id, CancellationToken cancellationToken = default);

    // ===== Prices (SuperAdmin view, Operator upsert) =====
    Task<Result<IReadOnlyList<ResolvedFilmProductPriceDto>>> GetResolvedPrices(int? companyId = null, int? locationId = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Only the location variant carries an id beside the request; the company price takes none, so
    /// its company is not given by the arguments.
    /// </summary>
    Task<Result<bool>> UpsertCompanyPrice(UpsertFilmProductPriceOverrideRequest request, CancellationToken cancellationToken = default);
    Task<Result<bool>> UpsertLocationPrice(int locationId, UpsertFilmProductPriceOverrideRequest request, CancellationToken cancellationToken = default);

    // ===== Sales =====
    Task<Result<FilmSaleSuggestionDto>> SuggestSale(SuggestFilmSaleRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// Confirm, reject and record-unpaid each return a FilmSaleDto, and their names match the three
    /// FilmSaleStatus values Confirmed, Rejected and Unpaid.
    /// </summary>
    Task<Result<FilmSaleDto>> ConfirmSale(ConfirmFilmSaleRequest request, CancellationToken cancellationToken = default);
    Task<Result<FilmSaleDto>> RejectSale(RejectFilmSaleRequest request, CancellationToken cancellationToken = default);
    Task<Result<FilmSaleDto>> RecordUnpaidSale(RecordUnpaidFilmSaleRequest request, CancellationToken cancellationToken = default);

    // ===== Revenue summary =====
    Task<Result<FilmRevenueSummaryDto>> GetRevenue(DateTime? from = null, DateTime? to = null, int? locationId = null, CancellationToken cancellationToken = default);
}
