/*
 * Fetches a print analytics summary over an optional date range and outcome filter, optionally
 * scoped to a company or location, and records individual print events. Unlike GetSummary,
 * recording requires an explicit cancellation token.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IAnalyticsClient
    {
        Task<Result<PrintAnalyticsSummaryDto>> GetSummary(
            DateTime? from,
            DateTime? to,
            PrintAnalyticsOutcomeFilter outcome,
            int? companyId = null,
            int? locationId = null,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> RecordPrintEvent(RecordPrintEventRequest request, CancellationToken cancellationToken);

    }
}
