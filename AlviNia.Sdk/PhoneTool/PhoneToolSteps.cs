using System.Globalization;
using System.Text;

namespace AlviNia.Sdk.PhoneTool;

/// <summary>HPGL output in device units: the origin is shifted and values are rounded.</summary>
public static class PhoneToolHpgl
{
    public static int ToDeviceX(float x, float originShift) => (int)MathF.Round(x + originShift);
    public static int ToDeviceY(float y, float originShift) => (int)MathF.Round(y + originShift);

    public static void AppendPu(StringBuilder sb, int x, int y) => Append(sb, "PU", x, y);
    public static void AppendPd(StringBuilder sb, int x, int y) => Append(sb, "PD", x, y);

    private static void Append(StringBuilder sb, string pen, int x, int y) =>
        sb.Append(pen).Append(x.ToString(CultureInfo.InvariantCulture)).Append(',').Append(y.ToString(CultureInfo.InvariantCulture)).Append(';');
}

/// <summary>Re-sets the points of a path before it is cut.</summary>
public static class PhoneToolReSetPts
{
    /// <summary>
    /// Drops points nearer than <see cref="PhoneToolState.AvLen"/> to the point kept before them.
    /// A closed path (standard re-set) is turned to start at its vertex nearest the end of the
    /// previous path, so the knife travels least between paths, and is closed again.
    /// </summary>
    public static List<PltPoint> Apply(PhoneToolState state, IReadOnlyList<PltPoint> points, float scale, float closeLen,
        bool useStandardReSet, PltPath? previous)
    {
        var kept = new List<PltPoint>(points.Count);
        foreach (var point in points)
        {
            if (kept.Count == 0 || Distance(kept[^1], point) >= state.AvLen || point == points[^1])
                kept.Add(point);
        }
        if (!useStandardReSet || previous == null || kept.Count < 3)
            return kept;

        kept.RemoveAt(kept.Count - 1);
        var from = previous.Points[^1];
        int start = Enumerable.Range(0, kept.Count).MinBy(i => Distance(kept[i], from));
        var turned = kept.Skip(start).Concat(kept.Take(start)).ToList();
        turned.Add(turned[0]);
        return turned;
    }

    internal static float Distance(PltPoint a, PltPoint b) => MathF.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
}

/// <summary>Cuts a path with a drag knife: the knife is turned into the first edge before cutting.</summary>
public static class PhoneToolRotateKnife
{
    /// <summary>
    /// Pen up to the start, a pen-down step of at most <paramref name="scale"/> along the first
    /// edge that turns the knife, back to the start, then every point. Even depths are cut the
    /// other way round: their points are reversed in place, so the close that follows goes on in
    /// the same direction.
    /// </summary>
    public static void Apply(StringBuilder sb, List<PltPoint> points, PltPath source, float scale, float originShift,
        bool isEvenDepth, int index)
    {
        if (points.Count == 0) return;
        if (isEvenDepth) points.Reverse();
        var first = points[0];
        PhoneToolHpgl.AppendPu(sb, PhoneToolHpgl.ToDeviceX(first.X, originShift), PhoneToolHpgl.ToDeviceY(first.Y, originShift));
        if (points.Count > 1 && PhoneToolReSetPts.Distance(first, points[1]) is var length && length > 0)
        {
            float t = Math.Min(scale, length) / length;
            PhoneToolHpgl.AppendPd(sb, PhoneToolHpgl.ToDeviceX(first.X + (points[1].X - first.X) * t, originShift),
                PhoneToolHpgl.ToDeviceY(first.Y + (points[1].Y - first.Y) * t, originShift));
        }
        foreach (var point in points)
            PhoneToolHpgl.AppendPd(sb, PhoneToolHpgl.ToDeviceX(point.X, originShift), PhoneToolHpgl.ToDeviceY(point.Y, originShift));
    }
}

/// <summary>Closes a cut contour by cutting on past its start.</summary>
public static class PhoneToolAngleClose
{
    /// <summary>
    /// On a closed path, cuts on along its first edge for up to <paramref name="closeThreshold"/>
    /// so the corner where it started is cut through; then lifts the pen when asked.
    /// </summary>
    public static void Apply(StringBuilder sb, IReadOnlyList<PltPoint> points, float closeThreshold, float originShift, bool liftPen)
    {
        if (points.Count < 2) return;
        var end = points[^1];
        if (closeThreshold > 0 && points[0] == end && points.Count > 2)
        {
            var next = points[1];
            float length = PhoneToolReSetPts.Distance(end, next);
            if (length > 0)
            {
                float t = Math.Min(closeThreshold, length) / length;
                end = new PltPoint(end.X + (next.X - end.X) * t, end.Y + (next.Y - end.Y) * t);
                PhoneToolHpgl.AppendPd(sb, PhoneToolHpgl.ToDeviceX(end.X, originShift), PhoneToolHpgl.ToDeviceY(end.Y, originShift));
            }
        }
        if (liftPen)
            PhoneToolHpgl.AppendPu(sb, PhoneToolHpgl.ToDeviceX(end.X, originShift), PhoneToolHpgl.ToDeviceY(end.Y, originShift));
    }
}
