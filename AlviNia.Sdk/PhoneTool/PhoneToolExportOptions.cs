/*
 * Holds the switches and values PhoneToolExportData.Export reads for scaling, closing, origin
 * shift, nesting tolerance and appending a final !PG; command.
 */
namespace AlviNia.Sdk.PhoneTool;

public sealed class PhoneToolExportOptions
{
    public bool ScaleByAngleLen40 { get; set; } = true;
    public float SubdivideEdgeThreshold { get; set; } = 80f;
    public bool ApplyCloseThreshold { get; set; } = true;
    public float OutputOriginShift { get; set; } = 120f;
    public float NestEpsilon { get; set; } = 1.5f;
    public bool AppendPg { get; set; } = true;
}
