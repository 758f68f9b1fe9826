namespace AlviNia.Sdk.PhoneTool;

/// <summary>A point of a PLT path, in plotter units.</summary>
public readonly record struct PltPoint(float X, float Y);

/// <summary>
/// One pen-down run of a PLT file: its points, its nesting depth + 1 (NestLevel), and whether it is
/// closed (its start is re-set like any closed contour).
/// </summary>
public sealed class PltPath
{
    public List<PltPoint> Points { get; } = new();
    public int NestLevel { get; set; }
    public bool UseStandardReSet { get; set; }

    public float MinX => Points.Min(p => p.X);
    public float MaxX => Points.Max(p => p.X);
    public float MinY => Points.Min(p => p.Y);
    public float MaxY => Points.Max(p => p.Y);
}

/// <summary>Settings carried through one export.</summary>
public sealed class PhoneToolState
{
    /// <summary>Points nearer than this to the point kept before them are dropped.</summary>
    public float AvLen { get; set; }
}
