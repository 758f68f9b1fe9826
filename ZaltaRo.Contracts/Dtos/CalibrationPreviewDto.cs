/*
 * Carries a calibration cut preview: sheet and figure sizes in MO units and millimetres, integer
 * polylines for drawing, an optional origin arrow and the plotter payload as text.
 * PrepareCalibrationResult pairs that preview with the CutJobDto it was built for.
 */
using ZaltaRo.Contracts.Cutting;

namespace ZaltaRo.Contracts.Dtos;

public sealed class CalibrationPointDto
{
    public int X { get; init; }
    public int Y { get; init; }
}

public sealed class CalibrationPolylineDto
{
    public bool IsCut { get; init; }
    public bool IsOriginOrientation { get; init; }
    /// <summary>
    /// Points join in list order to form the polyline; the default is an empty array, not null.
    /// </summary>
    public IReadOnlyList<CalibrationPointDto> Points { get; init; } = Array.Empty<CalibrationPointDto>();
}

public sealed class CalibrationPreviewDto
{
    /// <summary>
    /// The sheet size comes in two units: MO for matching the polyline coordinates, and millimetres
    /// for display.
    /// </summary>
    public int SheetMoWidth { get; init; }
    public int SheetMoHeight { get; init; }
    public int SheetWidthMm { get; init; }
    public int SheetHeightMm { get; init; }
    public int FigureMoWidth { get; init; }
    public int FigureMoHeight { get; init; }
    public IReadOnlyList<CalibrationPolylineDto> Polylines { get; init; } = Array.Empty<CalibrationPolylineDto>();

    /// <summary>Стрелка, указывающая направление точки отсчёта (DATA.OTK).</summary>
    public CalibrationPolylineDto? OriginOrientationArrow { get; init; }

    /// <summary>Текстовый предпросмотр данных, отправляемых в плоттер.</summary>
    public string PayloadPreview { get; init; } = string.Empty;
}

public sealed class PrepareCalibrationResult
{
    /// <summary>
    /// Job and Preview default to new empty instances, so a result built without them is never
    /// null.
    /// </summary>
    public CutJobDto Job { get; init; } = new();
    public CalibrationPreviewDto Preview { get; init; } = new();
    /// <summary>Подробности хода подготовки (для отладки).</summary>
    public IReadOnlyList<string>? PrepareDebugTrace { get; init; }
}
