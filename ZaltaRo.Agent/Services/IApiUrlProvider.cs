/*
 * Exposes one read-only base URL string.
 */
namespace ZaltaRo.Agent.Services
{
    public interface IApiUrlProvider
    {
        string BaseUrl { get; }
    }
}
