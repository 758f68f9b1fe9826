/*
 * Abstracts HTTP calls: a generic typed request, a raw stream fetch returning either a stream or
 * an ErrorResponse, a base URL setter and an error event.
 */
using ZaltaRo.Contracts.HTTP.Models;
using ZaltaRo.Contracts.Responses;

namespace ZaltaRo.Contracts.HTTP.Base
{
    public interface IApiClient
    {
        event EventHandler<ErrorClientEventArgs> OnError;

        /// <summary>
        /// TRes must be a reference type; query parameters and body are passed separately.
        /// </summary>
        Task<TRes> Request<TReq, TRes>(MethodEnum method, string path, TReq queryParams = default,
            object body = null, Dictionary<string, string> headers = null,
            CancellationToken cancellationToken = default) where TRes : class;

        Task<(Stream? Stream, ErrorResponse? Error)> GetStreamAsync(string url, Dictionary<string, string> headers = null,
            Dictionary<string, string> urlParams = null, CancellationToken cancellationToken = default);

        void SetBaseUrl(string baseUrl);
    }
}
