/*
 * Reads a print analytics summary with optional filters and records single print events, both
 * through the shared ApiClient.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.HTTP.Base;

namespace AppClient;

public class AnalyticsClient : IAnalyticsClient
{
    #region Fields

    private readonly ApiClient _client;

    #endregion

    #region Constructors

    public AnalyticsClient(ApiClient client) => _client = client;

    #endregion

    #region Public Methods

    public async Task<Result<PrintAnalyticsSummaryDto>> GetSummary(
        DateTime? from,
        DateTime? to,
        PrintAnalyticsOutcomeFilter outcome,
        int? companyId = null,
        int? locationId = null,
        CancellationToken cancellationToken = default)
    {
        // The outcome filter is always sent, cast to int so the query carries the enum's numeric
        // value rather than its name.
        var queryParams = new Dictionary<string, object?>
        {
            ["outcome"] = (int)outcome
        };
        // Only filters that have values are added, so no entry holds null. The ! on queryParams
        // below only silences the object? versus object nullability mismatch with Request's
        // parameter.
        if (from.HasValue) queryParams["from"] = from.Value.ToString("O");
        if (to.HasValue) queryParams["to"] = to.Value.ToString("O");
        if (companyId.HasValue) queryParams["companyId"] = companyId.Value;
        if (locationId.HasValue) queryParams["locationId"] = locationId.Value;

        return await _client.Request<Dictionary<string, object>, Result<PrintAnalyticsSummaryDto>>(
            MethodEnum.Get,
            "api/analytics/summary",
            queryParams: queryParams!,
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Unlike most calls in these clients, the token has no default here, so every caller must pass
    /// one.
    /// </summary>
    public async Task<Result<bool>> RecordPrintEvent(RecordPrintEventRequest request, CancellationToken cancellationToken)
    {
        return await _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, "api/analytics/print-events", body: request, cancellationToken: cancellationToken);
    }

    #endregion
}
