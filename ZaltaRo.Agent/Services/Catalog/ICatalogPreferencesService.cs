/*
 * Keeps usage counts keyed by catalog level and item id; reading is synchronous while incrementing
 * is asynchronous.
 */
using ZaltaRo.Agent.ViewModels;

namespace ZaltaRo.Agent.Services.Catalog
{
    public interface ICatalogPreferencesService
    {
        int GetUsageCount(CatalogLevel level, int itemId);

        Task IncrementUsageAsync(CatalogLevel level, int itemId, CancellationToken cancellationToken = default);
    }
}
