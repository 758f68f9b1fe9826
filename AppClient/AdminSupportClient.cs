/*
 * Wraps the admin support-ticket endpoints as typed calls. Each method builds a relative route,
 * plus a query dictionary or a request body where needed, and passes them to the shared ApiClient.
 * GetTickets is the only method that builds a query; the others put the ticket id in the path.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class AdminSupportClient : IAdminSupportClient
{
    private readonly ApiClient _client;

    public AdminSupportClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<PagedResult<SupportTicketListItemDto>> GetTickets(
        SupportTicketStatus? status, int? userId, DateTime? from, DateTime? to,
        int pageNumber = 1, int pageSize = 20, CancellationToken cancellationToken = default)
    {
        // pageNumber and pageSize are always sent, defaulting to 1 and 20, even when no filter is
        // given.
        var query = new Dictionary<string, object>
        {
            ["pageNumber"] = pageNumber,
            ["pageSize"] = pageSize
        };

        // Each filter is added only when supplied, so a null filter sends no entry rather than a
        // null value. The status enum is sent as its integer value, not its name.
        if (status != null) query["status"] = (int)status;
        if (userId != null) query["userId"] = userId.Value;
        // The "O" round-trip format gives culture-independent ISO 8601 text with fractional
        // seconds and, for UTC or local values, a zone designator.
        if (from != null) query["from"] = from.Value.ToString("O");
        if (to != null) query["to"] = to.Value.ToString("O");

        return await _client.Request<Dictionary<string, object>, PagedResult<SupportTicketListItemDto>>(
            MethodEnum.Get,
            "api/admin/support/tickets",
            queryParams: query,
            cancellationToken: cancellationToken
        );
    }
    
    public async Task<Result<SupportTicketDetailDto>> GetTicket(int id, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<SupportTicketDetailDto>>(
            MethodEnum.Get, $"api/admin/support/tickets/{id}", cancellationToken: cancellationToken);

    public async Task<Result<bool>> Reply(int id, AddSupportMessageRequest request, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Post, $"api/admin/support/tickets/{id}/messages", body: request, cancellationToken: cancellationToken);

    public async Task<Result<bool>> UpdateStatus(int id, UpdateSupportTicketStatusRequest request, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Patch, $"api/admin/support/tickets/{id}/status", body: request, cancellationToken: cancellationToken);
}
