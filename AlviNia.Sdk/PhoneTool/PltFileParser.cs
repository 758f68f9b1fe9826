using System.Globalization;

namespace AlviNia.Sdk.PhoneTool;

/// <summary>Reads HPGL pen commands (<c>PU x,y;</c>, <c>PD x,y[,x,y…];</c>) into paths.</summary>
public static class PltFileParser
{
    /// <summary>
    /// A PU ends the current path and sets the start of the next one; every PD point extends it.
    /// Paths of fewer than two points are dropped; other commands are skipped.
    /// </summary>
    public static List<PltPath> ParseToPaths(ReadOnlySpan<char> plt)
    {
        var paths = new List<PltPath>();
        PltPath? current = null;
        PltPoint? penUp = null;
        foreach (var command in plt.ToString().Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (command.Length < 2 || command[0] != 'P' || command[1] is not ('U' or 'D'))
                continue;
            var numbers = command[2..].Split([',', ' '], StringSplitOptions.RemoveEmptyEntries)
                .Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToList();
            var points = Enumerable.Range(0, numbers.Count / 2).Select(i => new PltPoint(numbers[2 * i], numbers[2 * i + 1])).ToList();
            if (command[1] == 'U')
            {
                Close(paths, current);
                current = null;
                if (points.Count > 0) penUp = points[^1];
                continue;
            }
            if (current == null)
            {
                current = new PltPath();
                if (penUp is { } start) current.Points.Add(start);
            }
            current.Points.AddRange(points);
            if (points.Count > 0) penUp = points[^1];
        }
        Close(paths, current);
        return paths;
    }

    private static void Close(List<PltPath> paths, PltPath? path)
    {
        if (path == null || path.Points.Count < 2) return;
        path.UseStandardReSet = path.Points[0] == path.Points[^1];
        paths.Add(path);
    }
}
