using CommunityToolkit.Mvvm.ComponentModel;
using ZaltaRo.Agent.Constants;

namespace ZaltaRo.Agent.ViewModels
{
    /// <summary>
    /// Represents a catalog item that can be displayed as a tile in the grid view.
    /// </summary>
    public class CatalogTileItem : ObservableObject
    {
        public int Id { get; }
        public string Name { get; }
        public string? ImagePath { get; }
        public string? FullImageUrl { get; }
        public CatalogLevel Level { get; }
        public object Source { get; }

        public CatalogTileItem(int id, string name, string? imagePath, CatalogLevel level, object source, string? baseApiUrl = null)
        {
            Id = id;
            Name = name;
            ImagePath = imagePath;
            Level = level;
            Source = source;
            // Computed once at construction; the class raises no change notifications, so a later
            // change to the base address needs a new tile.
            FullImageUrl = BuildFullImageUrl(imagePath, baseApiUrl);
        }

        private static string? BuildFullImageUrl(string? imagePath, string? baseApiUrl)
        {
            // Null, empty or whitespace paths yield no address rather than a bare base address.
            if (string.IsNullOrWhiteSpace(imagePath))
                return null;

            // If it's already a full URL, return it as-is
            if (imagePath.StartsWith(ApiRoutes.HttpsPrefix, StringComparison.OrdinalIgnoreCase) || 
                imagePath.StartsWith(ApiRoutes.HttpPrefix, StringComparison.OrdinalIgnoreCase))
                return imagePath;

            // If we have a base URL, construct the full URL
            if (!string.IsNullOrWhiteSpace(baseApiUrl))
                return baseApiUrl.TrimEnd('/') + ApiRoutes.SegmentSeparator + imagePath.TrimStart('/');

            // A relative path with no base address gives null, the same as having no image.
            return null;
        }
    }
}
