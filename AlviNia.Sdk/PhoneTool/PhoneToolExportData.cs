/*
 * Turns plotter text into cut commands: text before the first PD or PU is kept as a header, and
 * the rest is parsed into paths. The paths are ranked by how many other paths' bounding boxes
 * enclose them and sorted with the most deeply nested first. Each path is reset through one shared
 * PhoneToolState and turned into knife and closing moves. The path left last after the sort is
 * also emitted, ahead of those moves, as a finely subdivided contour.
 */
using System.Text;

namespace AlviNia.Sdk.PhoneTool;

internal static class PhoneToolExportData
{
    public static string Export(
        ReadOnlySpan<char> modifiedPlt,
        float angleLen,
        float closeLen,
        float avLen,
        PhoneToolExportOptions options)
    {
        // Everything before the first PD or PU passes through unchanged as the header; with no
        // match, the whole text is parsed and the header is empty.
        int penIndex = FindFirstPenCommandIndex(modifiedPlt);
        ReadOnlySpan<char> body = penIndex >= 0 ? modifiedPlt.Slice(penIndex) : modifiedPlt;
        string header = penIndex < 0 ? string.Empty : modifiedPlt.Slice(0, penIndex).ToString();

        List<PltPath> paths = PltFileParser.ParseToPaths(body);
        // With nothing to cut, the input comes back as header plus body, or empty when it held no
        // pen command at all.
        if (paths.Count == 0)
        {
            if (penIndex < 0)
            {
                return string.Empty;
            }
            return header + body.ToString();
        }

        foreach (PltPath path in paths)
        {
            path.NestLevel = 1;
        }

        ComputeNestDepths(paths, options.NestEpsilon);
        // Descending order puts the most deeply nested shapes first, so they are cut before the
        // outlines around them; the last entry has the lowest level.
        paths.Sort((a, b) => b.NestLevel.CompareTo(a.NestLevel));

        // Example: angleLen 2 gives scale 80 and closeLen 0.5 gives a threshold of 20; with the
        // switches off these are 1 and 0.
        float scale = options.ScaleByAngleLen40 ? angleLen * 40f : 1f;
        float closeThreshold = options.ApplyCloseThreshold ? closeLen * 40f : 0f;
        // One state object runs through every path in order, and each call also gets the path
        // before it, so how a path is reset can depend on earlier ones.
        var state = new PhoneToolState { AvLen = avLen };

        var resetPaths = new List<PltPath>(paths.Count);
        PltPath? previous = null;
        foreach (PltPath path in paths)
        {
            List<PltPoint> resetPoints = PhoneToolReSetPts.Apply(state, path.Points, scale, closeLen, path.UseStandardReSet, previous);
            resetPaths.Add(new PltPath { NestLevel = path.NestLevel });
            foreach (PltPoint point in resetPoints)
            {
                resetPaths[resetPaths.Count - 1].Points.Add(point);
            }
            previous = path;
        }

        var cutOutput = new StringBuilder();
        var contourOutput = new StringBuilder(modifiedPlt.Length + 128);
        int lastIndex = resetPaths.Count - 1;
        for (int index = 0; index < resetPaths.Count; index++)
        {
            List<PltPoint> points = resetPaths[index].Points;
            // resetPaths was built in the same order as paths, so one index pairs a reset point
            // list with its source path.
            PltPath source = paths[index];
            // ComputeNestDepths stores nesting depth + 1, so a path inside one other path is even.
            bool isEvenDepth = (source.NestLevel & 1) == 0;
            PhoneToolRotateKnife.Apply(cutOutput, points, source, scale, options.OutputOriginShift, isEvenDepth, index);
            PhoneToolAngleClose.Apply(cutOutput, points, closeThreshold, options.OutputOriginShift, true);
        }

        // Only the last path, the one with the lowest nesting level after the sort, gets the
        // subdivided contour, which the result places after the header and before all cut moves.
        if (lastIndex >= 0)
        {
            EmitLastContour(contourOutput, resetPaths[lastIndex].Points, options.OutputOriginShift, scale);
        }

        if (options.AppendPg)
        {
            cutOutput.Append("!PG;");
        }

        return header + contourOutput.ToString() + cutOutput.ToString();
    }

    private static void EmitLastContour(StringBuilder sb, IReadOnlyList<PltPoint> pts, float originShift, float scale)
    {
        // A single point still gets a pen up and pen down at that spot; edges need at least two
        // points.
        if (pts.Count == 0)
        {
            return;
        }

        PltPoint first = pts[0];
        PhoneToolHpgl.AppendPu(sb, PhoneToolHpgl.ToDeviceX(first.X, originShift), PhoneToolHpgl.ToDeviceY(first.Y, originShift));
        PhoneToolHpgl.AppendPd(sb, PhoneToolHpgl.ToDeviceX(first.X, originShift), PhoneToolHpgl.ToDeviceY(first.Y, originShift));
        if (pts.Count < 2)
        {
            return;
        }

        float anchorX = pts[0].X;
        float anchorY = pts[0].Y;
        float nextX = pts.Count > 1 ? pts[1].X : pts[0].X;
        float nextY = pts.Count > 1 ? pts[1].Y : pts[0].Y;
        EmitSubdividedEdges(sb, pts, anchorX, anchorY, nextX, nextY, originShift, scale);
    }

    private static void EmitSubmotion(StringBuilder sb, float x, float y, float originShift)
    {
        PhoneToolHpgl.AppendPd(sb, PhoneToolHpgl.ToDeviceX(x, originShift), PhoneToolHpgl.ToDeviceY(y, originShift));
    }

    private static void EmitSubdividedEdges(StringBuilder sb, IReadOnlyList<PltPoint> pts, float anchorX, float anchorY, float nextX, float nextY, float originShift, float scale)
    {
        float dx = nextX - anchorX;
        float dy = nextY - anchorY;
        float length = MathF.Sqrt(dx * dx + dy * dy);
        // When the first two points coincide, no lead-in is emitted and the walk starts with the
        // edge from the second point to the third.
        if (length < 1e-06f)
        {
            for (int index = 2; index < pts.Count; index++)
            {
                WalkEdge(sb, pts[index - 1], pts[index], originShift, 80f, scale);
            }
            return;
        }

        // Lead-in point at most 80 units from the anchor toward the second point; example: anchor
        // (0,0), next (0,200) gives (0,80). The rest of the first edge is walked up to the second point.
        float lead = MathF.Min(80f, length) / length;
        float stepX = anchorX + dx * lead;
        float stepY = anchorY + dy * lead;
        EmitSubmotion(sb, stepX, stepY, originShift);
        WalkEdge(sb, new PltPoint(stepX, stepY), pts[1], originShift, 80f, scale);
        for (int index = 2; index < pts.Count; index++)
        {
            WalkEdge(sb, pts[index - 1], pts[index], originShift, 80f, scale);
        }
    }

    /// <summary>
    /// Emits pen-down points every step units from a toward b, then possibly one point scale units
    /// before b, then b itself. Example: length 200, step 80, scale 20 gives points at 80, 160, 180
    /// and 200. A zero-length edge emits nothing, not even b.
    /// </summary>
    private static void WalkEdge(StringBuilder sb, PltPoint a, PltPoint b, float originShift, float step, float scale)
    {
        float dx = b.X - a.X;
        float dy = b.Y - a.Y;
        float length = MathF.Sqrt(dx * dx + dy * dy);
        if (length < 1e-06f)
        {
            return;
        }

        float travelled = 0f;
        // The strict comparison keeps a step point from landing on b: length 160 with step 80
        // gives only 80 before b.
        while (travelled + step < length)
        {
            travelled += step;
            float t = travelled / length;
            float x = a.X + dx * t;
            float y = a.Y + dy * t;
            EmitSubmotion(sb, x, y, originShift);
        }

        // On an edge longer than step, a point at distance scale before b comes ahead of b when
        // it lies past the last step point.
        if (scale < length - travelled && length > step)
        {
            float t = (length - scale) / length;
            float x = a.X + dx * t;
            float y = a.Y + dy * t;
            EmitSubmotion(sb, x, y, originShift);
        }

        EmitSubmotion(sb, b.X, b.Y, originShift);
    }

    /// <summary>
    /// The match is case-sensitive, and the loop bound requires at least one more character after
    /// the two-letter command.
    /// </summary>
    private static int FindFirstPenCommandIndex(ReadOnlySpan<char> s)
    {
        for (int index = 0; index < s.Length - 2; index++)
        {
            if (s[index] == 'P')
            {
                char next = s[index + 1];
                if (next == 'D' || next == 'U')
                {
                    return index;
                }
            }
        }
        return -1;
    }

    private static void ComputeNestDepths(List<PltPath> paths, float eps)
    {
        // A path's depth counts how many other paths' bounding boxes contain it; every pair is
        // compared, so the work grows with the square of the path count.
        int[] depths = new int[paths.Count];
        for (int outer = 0; outer < paths.Count; outer++)
        {
            for (int inner = 0; inner < paths.Count; inner++)
            {
                if (outer != inner && BBoxContains(paths[outer], paths[inner], eps))
                {
                    depths[inner]++;
                }
            }
        }

        for (int index = 0; index < paths.Count; index++)
        {
            // Depth + 1 keeps every nesting level apart: an outline alone gets 1, a shape inside it 2.
            paths[index].NestLevel = depths[index] + 1;
        }
    }

    /// <summary>
    /// True when inner's box lies inside outer's box widened by eps on every side, unless all four
    /// sides are within eps of outer's, so near-identical boxes do not contain each other. Example
    /// with eps 1.5 and the same range on both axes: 2..98 inside 0..100 counts, while 0.5..100.5
    /// does not.
    /// </summary>
    private static bool BBoxContains(PltPath outer, PltPath inner, float eps)
    {
        return inner.MinX >= outer.MinX - eps
            && inner.MaxX <= outer.MaxX + eps
            && inner.MinY >= outer.MinY - eps
            && inner.MaxY <= outer.MaxY + eps
            && (!(MathF.Abs(inner.MinX - outer.MinX) < eps)
                || !(MathF.Abs(inner.MaxX - outer.MaxX) < eps)
                || !(MathF.Abs(inner.MinY - outer.MinY) < eps)
                || !(MathF.Abs(inner.MaxY - outer.MaxY) < eps));
    }
}
