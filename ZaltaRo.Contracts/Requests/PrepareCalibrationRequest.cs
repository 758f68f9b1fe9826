using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Requests;

/// <summary>Подготовка калибровочного задания для станка.</summary>
public sealed class PrepareCalibrationRequest
{
    /// <summary>Станок в каталоге, для которого готовится калибровка.</summary>
    public string CutterId { get; set; } = CutterIds.ZeroPlotter;

    /// <summary>Тип расходника/медиа, на котором нарезается тестовый лист.</summary>
    public CutTypeId CutTypeId { get; set; } = CutTypeId.S;

    /// <summary>
    /// The default pattern is a sheet border with a cross.
    /// </summary>
    public CalibrationPatternKind PatternKind { get; set; } = CalibrationPatternKind.SheetBorderWithCross;

    /// <summary>Сторона квадрата в миллиметрах.</summary>
    public int SquareSizeMm { get; set; } = 50;

    /// <summary>
    /// Without an explicit value this takes the enum's zero member; CustomX and CustomY are read
    /// only for Custom.
    /// </summary>
    public SquarePlacementKind SquarePlacement { get; set; }

    /// <summary>Левый верхний угол квадрата (<see cref="SquarePlacementKind.Custom"/>), мм от левого края листа.</summary>
    public int CustomX { get; set; }

    /// <summary>Левый верхний угол квадрата (<see cref="SquarePlacementKind.Custom"/>), мм от верхнего края листа.</summary>
    public int CustomY { get; set; }

    /// <summary>Сохранять отладочную трассировку задания.</summary>
    public bool DebugTrace { get; set; }

    /// <summary>Центрировать геометрию на листе.</summary>
    public bool CenterOnSheet { get; set; }
}
