/*
 * Catalog levels, used with item ids to key usage counts in ICatalogPreferencesService.
 */
namespace ZaltaRo.Agent.ViewModels
{
    public enum CatalogLevel
    {
        Categories,
        Brands,
        Models,
        Membranes
    }
}
