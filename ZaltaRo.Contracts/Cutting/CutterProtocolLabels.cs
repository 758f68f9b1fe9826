/*
 * Maps cutter protocol ids to display names, ignoring case, and checks whether an id is known.
 */
namespace ZaltaRo.Contracts.Cutting;

/// <summary>Справочник протоколов режущих устройств (сервер, внешний API, агент).</summary>
public static class CutterProtocolLabels
{
    private static readonly IReadOnlyDictionary<string, string> Labels =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["zeroploter"] = "ZeroPlotter",
            ["alvinia"] = "AlviNia",
            ["alphaskin"] = "AlphaSkin",
            ["emulation"] = "Эмуляция"
        };

    /// <summary>
    /// IsValid checks the Labels keys, not this list, so an id added only here would still be
    /// reported invalid.
    /// </summary>
    public static IReadOnlyList<string> AllProtocolIds { get; } =
        ["zeroploter", "alvinia", "alphaskin", "emulation"];

    /// <summary>
    /// Null, empty or whitespace-only input is rejected before the lookup; "AlviNia" passes because
    /// the keys ignore case.
    /// </summary>
    public static bool IsValid(string? protocol) =>
        !string.IsNullOrWhiteSpace(protocol) && Labels.ContainsKey(protocol);

    /// <summary>Имя протокола для отображения; неизвестный id возвращается как есть.</summary>
    public static string GetDisplayName(string protocol) =>
        Labels.TryGetValue(protocol, out var name) ? name : protocol;
}
