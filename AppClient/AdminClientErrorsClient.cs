/*
 * Fetches one page of recorded client errors for the admin view, optionally filtered by a time
 * window and a user id, through a single GET on the shared ApiClient.
 */
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Dtos;

namespace AppClient
{
    public class AdminClientErrorsClient : IAdminClientErrorsClient
    {
        #region Fields

        private readonly ApiClient _client;

        #endregion

        #region Constructors

        public AdminClientErrorsClient(ApiClient client) => _client = client;

        #endregion

        #region Public Methods

        public async Task<PagedResult<ClientErrorListItemDto>> GetErrors(
            DateTime? from, DateTime? to, int? userId,
            int pageNumber = 1, int pageSize = 20,
            CancellationToken cancellationToken = default)
        {
            // Paging values are always sent; with the defaults the query holds pageNumber=1 and
            // pageSize=20.
            var queryParams = new Dictionary<string, object>
            {
                ["pageNumber"] = pageNumber,
                ["pageSize"] = pageSize
            };

            // Each filter is added only when it has a value, so a null bound or user id is left
            // out of the query rather than sent empty. Dates use the "O" round-trip format, which
            // keeps fractional seconds and the DateTime's Kind information.
            if (from.HasValue) queryParams["from"] = from.Value.ToString("O");
            if (to.HasValue) queryParams["to"] = to.Value.ToString("O");
            if (userId.HasValue) queryParams["userId"] = userId.Value;

            return await _client.Request<Dictionary<string, object>, PagedResult<ClientErrorListItemDto>>(
                MethodEnum.Get,
                "api/admin/client-errors",
                queryParams: queryParams,
                cancellationToken: cancellationToken);
        }

        #endregion
    }
}
