/*
 * Supplies an HttpClient through an awaited call rather than a synchronous one.
 */
namespace ZaltaRo.Contracts.HTTP.Base
{
    public interface ICustomHttpClientFactory
    {
        Task<HttpClient> CreateClientAsync();
    }
}
