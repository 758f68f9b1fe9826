/*
 * Fetches the whole supported-device catalog in one call, wrapped in Result.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient;

/// <summary>Catalog of supported film-cutting devices.</summary>
public interface ISupportedDevicesClient
{
    Task<Result<SupportedDevicesCatalogDto>> GetCatalog(CancellationToken cancellationToken = default);
}
