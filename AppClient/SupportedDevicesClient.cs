/*
 * Fetches the supported-devices catalog with a single GET that takes no parameters, returning the
 * ApiClient task without awaiting it.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

namespace AppClient;

public class SupportedDevicesClient : ISupportedDevicesClient
{
    private readonly ApiClient _client;

    public SupportedDevicesClient(ApiClient client)
    {
        _client = client;
    }

    /// <summary>
    /// With no filters, every call requests the same full catalog route.
    /// </summary>
    public Task<Result<SupportedDevicesCatalogDto>> GetCatalog(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<SupportedDevicesCatalogDto>>(
            MethodEnum.Get, "api/supported-devices", cancellationToken: cancellationToken);
}
