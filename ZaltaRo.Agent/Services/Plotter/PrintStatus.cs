namespace ZaltaRo.Agent.Services.Plotter
{
    /// <summary>The current (or last) print as the status store records it.</summary>
    public sealed record PrintStatusSnapshot(
        bool IsPrinting,
        int? MembraneId,
        PrintPhase? Phase,
        bool? Success,
        string? ErrorMessage,
        string? DeviceName)
    {
        public static PrintStatusSnapshot Idle { get; } = new(false, null, null, null, null, null);
    }

    /// <summary>Whether a print request was accepted and started, and why not when it was not.</summary>
    public sealed record PrintValidationResult(bool IsValid, string? ReasonCode = null, string? ErrorMessage = null)
    {
        public static PrintValidationResult Started { get; } = new(true);

        public static PrintValidationResult Rejected(string reasonCode, string message) => new(false, reasonCode, message);
    }
}
