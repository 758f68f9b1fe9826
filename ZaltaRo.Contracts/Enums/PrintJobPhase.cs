namespace ZaltaRo.Contracts.Enums;

/// <summary>Staged phases of a print job.</summary>
public enum PrintJobPhase
{
    /// <summary>
    /// No explicit values: these are ordinal, so inserting a member shifts every later number.
    /// </summary>
    Connecting,
    RequestingData,
    Sending,
    AckReceived,
    Cutting,
    Completed,
    Failed,
    Timeout,
}
