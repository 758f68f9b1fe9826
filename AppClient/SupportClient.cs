/*
 * Makes user-side support-ticket calls over the shared ApiClient. These list the caller's tickets
 * with paging and an optional status, open a ticket, read one, add a message and close it. The
 * list returns a PagedResult directly, while the other calls wrap their data in Result.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class SupportClient : ISupportClient
{
    private readonly ApiClient _client;

    public SupportClient(ApiClient client)
    {
        _client = client;
    }
    
    /// <summary>
    /// Narrower than the admin list: only status filters it, with no user or date bounds.
    /// </summary>
    public async Task<PagedResult<SupportTicketListItemDto>> GetMyTickets( SupportTicketStatus? status,int pageNumber = 1, int pageSize = 20, CancellationToken cancellationToken = default)
    {
        // Paging values are always sent; with the defaults a call asks for page 1 with 20 items.
        var query = new Dictionary<string, object>
        {
            ["pageNumber"] = pageNumber,
            ["pageSize"] = pageSize
        };

        if (status != null)
        {
            // The status is sent as the enum's integer value, not its name.
            query["status"] = (int)status;       
        }

        return await _client.Request<Dictionary<string, object>, PagedResult<SupportTicketListItemDto>>(
            MethodEnum.Get,
            "api/support/tickets",
            queryParams: query,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// Returns only an int inside Result, not the ticket detail; GetTicket loads the full detail.
    /// </summary>
    public async Task<Result<int>> CreateTicket(CreateSupportTicketRequest request, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<int>>(
            MethodEnum.Post, "api/support/tickets", body: request, cancellationToken: cancellationToken);

    public async Task<Result<SupportTicketDetailDto>> GetTicket(int id, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<SupportTicketDetailDto>>(
            MethodEnum.Get, $"api/support/tickets/{id}", cancellationToken: cancellationToken);

    /// <summary>
    /// Posts AddSupportMessageRequest, the same body the admin Reply sends, to the user-side route.
    /// </summary>
    public async Task<Result<bool>> AddMessage(int id, AddSupportMessageRequest request, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Post, $"api/support/tickets/{id}/messages", body: request, cancellationToken: cancellationToken);

    /// <summary>
    /// Close is a POST with neither query nor body, so the ticket id in the path is the only input.
    /// </summary>
    public async Task<Result<bool>> CloseTicket(int id, CancellationToken cancellationToken = default)
        => await _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Post, $"api/support/tickets/{id}/close", cancellationToken: cancellationToken);
}
