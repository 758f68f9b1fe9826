/*
 * Sends one client-side error report to the server as a POST body and returns the server's
 * Result<bool>.
 */
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public class ClientErrorsClient : IClientErrorsClient
    {
        #region Fields

        private readonly ApiClient _client;

        #endregion

        #region Constructors

        public ClientErrorsClient(ApiClient client) => _client = client;

        #endregion

        #region Public Methods

        /// <summary>
        /// The request goes out exactly as given, with nothing added or checked here, and the token
        /// defaults to none.
        /// </summary>
        public async Task<Result<bool>> Record(RecordClientErrorRequest request, CancellationToken cancellationToken = default)
        {
            return await _client
                .Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, "api/client-errors",
                    body: request,
                    cancellationToken: cancellationToken);
        }

        #endregion
    }
}
