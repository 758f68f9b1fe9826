/*
 * Builds a URL query string from an object. A dictionary contributes its non-null entries, and any
 * other object contributes its non-null public non-indexed properties, keyed by the JSON property
 * name when one is set. FormatQueryParam escapes each value and joins the resulting pairs with
 * "&".
 */
using System.Reflection;
using System.Text.Json.Serialization;

namespace ZaltaRo.Contracts.HTTP.Extensions;

public static class QueryStringExtensions
{
    public static string ToQueryString<T>(this T query)
    {
        if (query == null)
        {
            return string.Empty;
        }

        if (query is IDictionary<string, object?> dict)
        {
            var parts = dict
                       .Where(kvp => kvp.Value != null)
                       .Select(kvp => FormatQueryParam(kvp.Key, kvp.Value));

            return string.Join("&", parts);
        }

        // Reads the properties of the static type T, not the runtime type, so properties declared
        // only on a derived class are left out when T is a base type.
        var queryParts = typeof(T)
                        .GetProperties()
                        .Where(p => p.GetIndexParameters().Length == 0)
                        .Where(p => p.GetValue(query) != null)
                        .Select(p =>
                                {
                                    var value = p.GetValue(query);

                                    var jsonAttr = p.GetCustomAttribute<JsonPropertyNameAttribute>();

                                    var key = jsonAttr?.Name ?? p.Name;

                                    return FormatQueryParam(key, value);
                                });

        return string.Join("&", queryParts);
    }
    private static string FormatQueryParam(string name, object? value)
    {
        // Strings are sequences of characters, so they are excluded from this branch. For example,
        // the name ids with the list { 1, null, 2 } gives ids=1&ids=2.
        if (value is System.Collections.IEnumerable e && value is not string)
        {
            var parts = e.Cast<object?>()
                         .Select(x => x?.ToString() ?? null!)
                         .Where(x => !string.IsNullOrEmpty(x))
                         .Select(x => $"{name}={Uri.EscapeDataString(x)}");

            return string.Join("&", parts);
        }

        return $"{name}={Uri.EscapeDataString(value?.ToString() ?? string.Empty)}";
    }

}
