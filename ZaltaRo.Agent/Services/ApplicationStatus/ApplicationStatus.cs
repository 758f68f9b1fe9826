/*
 * Defines the agent's status kinds and a service exposing the current kind, message and display
 * text, which the interface lets callers change only through one setter per kind.
 */
namespace ZaltaRo.Agent.Services.ApplicationStatus
{
public enum ApplicationStatusKind
{
    Ready,
    Busy,
    NoPlotter,
    PlotterUnavailable,
    Error,
    Unauthenticated,
    Connecting
}

public interface IApplicationStatusService
{
    ApplicationStatusKind Status { get; }
    string? Message { get; }
    string? DisplayText { get; }
    void SetReady();
    void SetBusy();
    void SetNoPlotter();
    /// <summary>
    /// Only the plotter-unavailable and error setters accept an optional message.
    /// </summary>
    void SetPlotterUnavailable(string? message = null);
    void SetError(string? message = null);
    void SetUnauthenticated();
    void SetConnecting();
}
}
