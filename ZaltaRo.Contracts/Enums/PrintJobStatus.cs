namespace ZaltaRo.Contracts.Enums;

/// <summary>
/// Lifecycle status of a print job.
/// </summary>
public enum PrintJobStatus
{
    /// <summary>Created locally; not yet sent to the agent.</summary>
    Queued,
    /// <summary>Agent was asked to print; awaiting precheck response.</summary>
    PrecheckRequested,
    /// <summary>Precheck found a conflict — print never sent to the device.</summary>
    CannotPrint,
    /// <summary>Precheck passed; print was sent to the agent.</summary>
    DispatchRequested,
    /// <summary>Agent is serving the plotter.</summary>
    InProgress,
    /// <summary>The device reported a successful completion.</summary>
    Completed,
    /// <summary>The device reported a failure (or the agent rejected the command).</summary>
    Failed,
    /// <summary>Agent lost connection or restarted mid-print; outcome unknown.</summary>
    DeliveryFailed,
    /// <summary>Agent did not acknowledge within window, or never reported a final outcome.</summary>
    TimedOut
}
