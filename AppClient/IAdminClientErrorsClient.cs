/*
 * Reads recorded client errors a page at a time, optionally narrowed by a date range and a user
 * id, each of which may be null.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient
{
    public interface IAdminClientErrorsClient
    {
        Task<PagedResult<ClientErrorListItemDto>> GetErrors(
            DateTime? from,
            DateTime? to,
            int? userId,
            int pageNumber = 1,
            int pageSize = 20,
            CancellationToken cancellationToken = default);
    }
}
