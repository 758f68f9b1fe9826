using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

/// <summary>
/// Status may be null to list all tickets; page size defaults to 20 rather than 10.
/// </summary>
public interface ISupportClient
{
    /// <summary>User's tickets (paged, optional status filter).</summary>
    Task<PagedResult<SupportTicketListItemDto>> GetMyTickets(SupportTicketStatus? status, int pageNumber = 1, int pageSize = 20, CancellationToken cancellationToken = default);

    /// <summary>Create a ticket. Returns the new ticket id.</summary>
    Task<Result<int>> CreateTicket(CreateSupportTicketRequest request, CancellationToken cancellationToken = default);

    /// <summary>Ticket with its messages.</summary>
    Task<Result<SupportTicketDetailDto>> GetTicket(int id, CancellationToken cancellationToken = default);

    /// <summary>Add a correspondence message.</summary>
    Task<Result<bool>> AddMessage(int id, AddSupportMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>Close the ticket.</summary>
    Task<Result<bool>> CloseTicket(int id, CancellationToken cancellationToken = default);
}
