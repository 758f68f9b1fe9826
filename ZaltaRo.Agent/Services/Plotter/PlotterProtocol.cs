using System.Globalization;
using System.Text.RegularExpressions;

namespace ZaltaRo.Agent.Services.Plotter
{
    /// <summary>Reads values out of the plotter's text replies.</summary>
    public static class PlotterProtocol
    {
        private static readonly Regex Number = new(@"-?\d+(?:\.\d+)?", RegexOptions.Compiled);

        /// <summary>The text after "key:" on the first line that has it; null when no line has it.</summary>
        public static string? ParseColonValue(string? text, string key)
        {
            foreach (var line in (text ?? string.Empty).Split('\n'))
            {
                int index = line.IndexOf(key + ":", StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                    return line[(index + key.Length + 1)..].Trim();
            }
            return null;
        }

        /// <summary>Velocity and force: the first two whole numbers of the reply.</summary>
        public static (int, int)? ParseVelocityForce(string? text)
        {
            var numbers = Integers(text);
            return numbers.Count >= 2 ? (numbers[0], numbers[1]) : null;
        }

        /// <summary>The home distance: the first number of the reply.</summary>
        public static double? ParseHomeDistance(string? text)
        {
            var match = Number.Match(text ?? string.Empty);
            return match.Success ? double.Parse(match.Value, CultureInfo.InvariantCulture) : null;
        }

        /// <summary>Tinted-film reaction: on when the first number is not 0, and the value that follows.</summary>
        public static (bool, int)? ParseReactionSettings(string? text)
        {
            var numbers = Integers(text);
            return numbers.Count >= 2 ? (numbers[0] != 0, numbers[1]) : null;
        }

        private static List<int> Integers(string? text) => Number.Matches(text ?? string.Empty)
            .Select(m => (int)double.Parse(m.Value, CultureInfo.InvariantCulture)).ToList();
    }
}
