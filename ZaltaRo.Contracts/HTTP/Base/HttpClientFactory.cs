/*
 * Creates a new HttpClient on each call, with a four-second timeout.
 */
namespace ZaltaRo.Contracts.HTTP.Base
{
    public class HttpClientFactory : ICustomHttpClientFactory
    {
        public async Task<HttpClient> CreateClientAsync()
        {
            return new HttpClient(){ Timeout = TimeSpan.FromSeconds(4) };
        }
    }
}
