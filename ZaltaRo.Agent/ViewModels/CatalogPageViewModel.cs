/*
 * Shows a four-level catalog (categories, brands, models, membranes) as tiles, using a stack of
 * opened tiles as the navigation path. The depth of the stack picks the level, and the top tile's
 * Id is the parent filter for the query. OpenTileAsync records one use in the preferences. At the
 * membrane level it hands the tile's DTO to OnMembraneOpened without navigating; otherwise it
 * pushes the tile and reloads. GoBackAsync pops the stack and reloads. Each load fetches one page
 * per level and orders the tiles by their stored usage counts.
 */
using System.Collections.ObjectModel;
using AppClient;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZaltaRo.Agent.Services;
using ZaltaRo.Agent.Services.Catalog;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Agent.ViewModels;

/// <summary>
/// The catalog as tiles, level by level from categories down to membranes; the most used items
/// come first. A chosen membrane is handed on through OnMembraneOpened.
/// </summary>
public partial class CatalogPageViewModel : ObservableObject, ILoadablePage
{
    /// <summary>
    /// Each level asks for a single page of this size and never requests further pages, so at most
    /// 500 tiles appear per level.
    /// </summary>
    private const int PageSize = 500;
    private readonly ILecaloCategoriesClient _categories;
    private readonly ILecaloBrandsClient _brands;
    private readonly ILecaloModelsClient _models;
    private readonly ILecaloMembranesClient _membranes;
    private readonly ICatalogPreferencesService _preferences;
    private readonly IApiUrlProvider _apiUrlProvider;
    /// <summary>
    /// Holds the tiles opened so far, with the current parent on top; its count is the depth that
    /// ShowLevelAsync turns into Level.
    /// </summary>
    private readonly Stack<CatalogTileItem> _path = new();

    [ObservableProperty] private CatalogLevel _level = CatalogLevel.Categories;
    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string _errorText = string.Empty;

    public CatalogPageViewModel(
        ILecaloCategoriesClient categories,
        ILecaloBrandsClient brands,
        ILecaloModelsClient models,
        ILecaloMembranesClient membranes,
        ICatalogPreferencesService preferences,
        IApiUrlProvider apiUrlProvider)
    {
        _categories = categories;
        _brands = brands;
        _models = models;
        _membranes = membranes;
        _preferences = preferences;
        _apiUrlProvider = apiUrlProvider;
    }

    public ObservableCollection<CatalogTileItem> Tiles { get; } = new();

    /// <summary>
    /// Not raised by the toolkit, since _path is a plain field; ShowLevelAsync raises it by hand
    /// after every push or pop.
    /// </summary>
    public bool CanGoBack => _path.Count > 0;

    /// <summary>Called with the membrane chosen, for the membrane print page.</summary>
    public Action<LecaloMembraneDto>? OnMembraneOpened { get; set; }

    public void Load()
    {
        // Loads only while Tiles is empty, so returning to the page keeps the level it was on; an
        // empty level is fetched again.
        if (Tiles.Count == 0) _ = ShowLevelAsync();
    }

    [RelayCommand]
    private async Task OpenTileAsync(CatalogTileItem? tile)
    {
        if (tile == null) return;
        // The use is counted before navigating, for membranes too, so the next load of this level
        // already ranks the tile higher.
        await _preferences.IncrementUsageAsync(tile.Level, tile.Id);
        if (tile.Level == CatalogLevel.Membranes)
        {
            // The cast holds because membrane-level tiles are built with their LecaloMembraneDto
            // as Source; the path is not pushed, so the catalog stays on the membrane list.
            OnMembraneOpened?.Invoke((LecaloMembraneDto)tile.Source);
            return;
        }
        _path.Push(tile);
        await ShowLevelAsync();
    }

    [RelayCommand]
    private async Task GoBackAsync()
    {
        if (_path.Count == 0) return;
        _path.Pop();
        await ShowLevelAsync();
    }

    private async Task ShowLevelAsync()
    {
        IsLoading = true;
        ErrorText = string.Empty;
        // Raised here because the caller changed _path just before this call.
        OnPropertyChanged(nameof(CanGoBack));
        try
        {
            var parent = _path.Count > 0 ? _path.Peek() : null;
            // The stack depth is cast to the level, so the enum's numeric order must follow the
            // depth, with Categories at zero; any depth past the models falls to the membranes
            // case below.
            Level = (CatalogLevel)_path.Count;
            // A Stack enumerates from the top, so Reverse gives root first: having opened "Phones"
            // and then "Apple" yields "Phones / Apple".
            Title = string.Join(" / ", _path.Reverse().Select(t => t.Name));
            // A null response becomes an empty list. Membranes are first ordered by
            // MembraneCatalogOrder using variant, pattern size, name and id, and ByUsage's stable
            // sort keeps that order among tiles with equal counts.
            var tiles = Level switch
            {
                CatalogLevel.Categories => ByUsage((await _categories.GetCategories(pageSize: PageSize))?.Items ?? [], c => Tile(c.Id, c.Name, c.ImagePath, c)),
                CatalogLevel.Brands => ByUsage((await _brands.GetBrandsByCategoryId(parent!.Id, pageSize: PageSize))?.Items ?? [], b => Tile(b.Id, b.Name, b.ImagePath, b)),
                CatalogLevel.Models => ByUsage((await _models.GetModelsByBrandId(parent!.Id, pageSize: PageSize))?.Items ?? [], m => Tile(m.Id, m.Name, m.ImagePath, m)),
                _ => ByUsage(MembraneCatalogOrder.Order((await _membranes.GetMembranesByModelId(parent!.Id, pageSize: PageSize))?.Items ?? [],
                    m => m.Variant, m => m.PatternSize, m => m.DisplayName ?? m.Name, m => m.Id), m => Tile(m.Id, m.DisplayName ?? m.Name, m.ImagePath, m)),
            };
            // Tiles are replaced only after the query finished; if it throws, the earlier tiles
            // stay while ErrorText carries the message.
            Tiles.Clear();
            foreach (var tile in tiles) Tiles.Add(tile);
        }
        catch (Exception ex)
        {
            ErrorText = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Takes the current Level, so it must run after Level is set for the new depth, as
    /// ShowLevelAsync does.
    /// </summary>
    private CatalogTileItem Tile(int id, string name, string? imagePath, object source) =>
        new(id, name, imagePath, Level, source, _apiUrlProvider.BaseUrl);

    /// <summary>Most chosen first; the order given stays for equal counts (OrderBy is stable).</summary>
    private IEnumerable<CatalogTileItem> ByUsage<T>(IEnumerable<T> items, Func<T, CatalogTileItem> tile) =>
        items.Select(tile).OrderByDescending(t => _preferences.GetUsageCount(t.Level, t.Id)).ToList();
}
