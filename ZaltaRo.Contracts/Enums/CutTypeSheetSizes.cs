namespace ZaltaRo.Contracts.Enums;

/// <summary>
/// Единицы области резки для CutJob (DATA.MO) = 1/40 мм.
/// </summary>
public static class CutTypeSheetSizes
{
    /// <summary>Максимальный размер рабочей зоны: 11000 мо = 275 мм (11000/40).</summary>
    public const int MaxMoWidth = 11000;
    /// <summary>Максимальный размер рабочей зоны: 16000 мо = 400 мм (16000/40).</summary>
    public const int MaxMoHeight = 16000;

    /// <summary>Границы резки по умолчанию для CutJob (MO), когда размер не задан явно — тот же максимум, что в WPF.</summary>
    public static (int MoWidth, int MoHeight) MaxMoUnits => (MaxMoWidth, MaxMoHeight);

    /// <summary>Верхняя граница по WPF (вся зона резки OSI): 275×420 мм.</summary>
    public static (int WidthMm, int HeightMm) MaxMillimeters => (275, 420);

    /// <summary>
    /// Размер листа в мо для типа резки.
    /// </summary>
    public static (int MoWidth, int MoHeight) GetMoUnits(CutTypeId cutType)
    {
        // The values are in mo, where 40 mo equal 1 mm; for example 7200 mo is 180 mm. AUTO has
        // the same size as S.
        return cutType switch
        {
            CutTypeId.XS => (7200, 3400), // 180×85 mm
            CutTypeId.S => (7200, 4000), // 180×100 mm
            CutTypeId.M => (8000, 11200), // 200×280 mm
            CutTypeId.L => (9400, 12600), // 235×315 mm
            CutTypeId.XL => (MaxMoWidth, MaxMoHeight), // 11000×16000 (max)
            CutTypeId.AUTO => (7200, 4000), // Defaults to S
            _ => (MaxMoWidth, MaxMoHeight)
        };
    }

    /// <summary>
    /// Размер листа в миллиметрах для типа резки: ширина — мо/40, высота — (мо + 800)/40.
    /// </summary>
    public static (int WidthMm, int HeightMm) ToMillimeters(CutTypeId cutType)
    {
        var (mw, mh) = GetMoUnits(cutType);
        // The height gets 800 mo (20 mm) on top. For M this gives (8000/40, 12000/40) = (200, 300)
        // mm, and for XL it gives (275, 420), which matches MaxMillimeters. Integer division
        // rounds down.
        return (mw / 40, (mh + 800) / 40);
    }
}
