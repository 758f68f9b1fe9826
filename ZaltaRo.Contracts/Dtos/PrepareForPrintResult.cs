using ZaltaRo.Contracts.Cutting;

namespace ZaltaRo.Contracts.Dtos;

/// <summary>
/// Result of preparing a cut: the job plus legacy flat fields that map onto it.
/// </summary>
public class PrepareForPrintResult
{
    /// <summary>
    /// Нарезка для печати (ZEROPLOTTER PTL как текст), включая скорость/силу.
    /// </summary>
    public CutJobDto Job { get; init; } = new();

    /// <summary>PTL как текст для обратной совместимости.</summary>
    public string? Ptl => Job.GetPayloadText() ?? string.Empty;

    /// <summary>Сила из Lecalo (если задана); для обратной совместимости с Ptl.</summary>
    public int? Force
    {
        // Force and Speed read from and write to Job, so there is one source of truth. Setting
        // them after replacing Job changes the new job.
        get => Job.Force;
        set => Job.Force = value;
    }

    /// <summary>Скорость из Lecalo (если задана); для обратной совместимости с Ptl.</summary>
    public int? Speed
    {
        get => Job.Speed;
        set => Job.Speed = value;
    }

    /// <summary>
    /// Конвейер prepare (диагностика).
    /// </summary>
    public IReadOnlyList<string>? PrepareDebugTrace { get; init; }

    /// <summary>
    /// Keeps a parameterless constructor for deserialization; Job then defaults to an empty
    /// CutJobDto.
    /// </summary>
    public PrepareForPrintResult() { }

    /// <summary>
    /// Uses the given job object itself, so later Force or Speed sets change it.
    /// </summary>
    public PrepareForPrintResult(CutJobDto job)
    {
        Job = job;
    }

    /// <summary>Обёртка над ZEROPLOTTER PTL как текст (вспомогательный конструктор для нарезки/совместимости).</summary>
    public PrepareForPrintResult(string ptl, int? force = null, int? speed = null)
    {
        // Always builds a ZeroPlotter job holding the text payload. A null or empty ptl gives a
        // job with no payload, and Ptl then reads as an empty string.
        Job = new CutJobDto
        {
            CutterId = CutterIds.ZeroPlotter,
            WireFormat = WireFormat.ZeroPlotterPtl,
            WirePayloadText = ptl,
            Force = force,
            Speed = speed
        };
    }
}
