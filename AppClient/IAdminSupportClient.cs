/*
 * Gives admins a paged ticket list that can be filtered by status, user and date range, plus
 * per-ticket detail, replies and status changes. The list returns a PagedResult directly, whereas
 * single-ticket calls wrap their outcome in a Result.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IAdminSupportClient
    {
        Task<PagedResult<SupportTicketListItemDto>> GetTickets(
            SupportTicketStatus? status,
            int? userId,
            DateTime? from,
            DateTime? to,
            int pageNumber = 1,
            int pageSize = 20,
            CancellationToken cancellationToken = default);

        Task<Result<SupportTicketDetailDto>> GetTicket(int id, CancellationToken cancellationToken = default);

        Task<Result<bool>> Reply(int id, AddSupportMessageRequest request, CancellationToken cancellationToken = default);

        Task<Result<bool>> UpdateStatus(int id, UpdateSupportTicketStatusRequest request, CancellationToken cancellationToken = default);
    }
}
