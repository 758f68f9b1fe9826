/*
 * Reads the API base URL from an environment variable, falling back to a default.
 */
using ph;

namespace ZaltaRo.Agent.Services;

public class ApiUrlProvider : IApiUrlProvider
{
    private readonly string _baseUrl = Environment.GetEnvironmentVariable(tm.DD()) ?? tm.Dd();

    public string BaseUrl => _baseUrl;
}
