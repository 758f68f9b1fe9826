/*
 * Tracks how often each catalog item at each catalog level has been used, keeping the counts in a
 * JSON file under the user's local application data folder. On the first read or increment, any
 * saved counts are loaded from that file into memory. Each increment then bumps the in-memory
 * count and rewrites the whole file while holding a single-entry semaphore.
 */
using System.Text.Json;
using ZaltaRo.Agent.ViewModels;

namespace ZaltaRo.Agent.Services.Catalog;

public class CatalogPreferencesService : ICatalogPreferencesService
{
    private readonly string _filePath;
    private readonly Dictionary<string, int> _usageCounts = new(StringComparer.Ordinal);
    private readonly SemaphoreSlim _mutex = new(1, 1);
    /// <summary>
    /// Set in the finally block, so a missing or unreadable file still counts as loaded and is
    /// never read again.
    /// </summary>
    private bool _loaded;

    public CatalogPreferencesService()
    {
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZaltaRo", "Agent");
        Directory.CreateDirectory(dir);
        _filePath = Path.Combine(dir, "catalog-preferences.json");
    }

    public int GetUsageCount(CatalogLevel level, int itemId)
    {
        EnsureLoaded();
        var key = BuildKey(level, itemId);
        // Items never incremented read as 0 rather than failing.
        return _usageCounts.TryGetValue(key, out var count) ? count : 0;
    }

    public async Task IncrementUsageAsync(CatalogLevel level, int itemId, CancellationToken cancellationToken = default)
    {
        EnsureLoaded();
        var key = BuildKey(level, itemId);

        await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // For a new key TryGetValue leaves current at 0, so the first increment stores 1.
            _usageCounts.TryGetValue(key, out var current);
            _usageCounts[key] = current + 1;
            // Saving inside the mutex keeps two increments from writing the file at once.
            await SaveAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _mutex.Release();
        }
    }

    private void EnsureLoaded()
    {
        if (_loaded)
        {
            return;
        }

        try
        {
            if (!File.Exists(_filePath))
            {
                _loaded = true;
                return;
            }

            var json = File.ReadAllText(_filePath);
            var parsed = JsonSerializer.Deserialize<PersistedData>(json);
            if (parsed?.UsageCounts != null)
            {
                foreach (var pair in parsed.UsageCounts)
                {
                    _usageCounts[pair.Key] = pair.Value;
                }
            }
        }
        catch
        {
            // Keep startup resilient even if a prior save was partially written.
        }
        finally
        {
            // A parse failure leaves the counts empty, and the next save overwrites the file.
            _loaded = true;
        }
    }

    private async Task SaveAsync(CancellationToken cancellationToken)
    {
        var payload = new PersistedData
        {
            UsageCounts = _usageCounts,
        };
        var json = JsonSerializer.Serialize(payload, new JsonSerializerOptions
        {
            WriteIndented = true,
        });
        await File.WriteAllTextAsync(_filePath, json, cancellationToken).ConfigureAwait(false);
    }

    private sealed class PersistedData
    {
        public Dictionary<string, int>? UsageCounts { get; set; }
    }

    /// <summary>
    /// The enum formats as its member name, so item 42 gets the level's name followed by ":42".
    /// </summary>
    private static string BuildKey(CatalogLevel level, int itemId) => $"{level}:{itemId}";
}
