/*
 * Shapes print analytics: a summary with totals, success rate, counts grouped by several
 * dimensions, a per-day series and recent events, plus the item types it is built from.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class PrintAnalyticsSummaryDto
{
    public int TotalAttempts { get; set; }
    public int CompletedCount { get; set; }
    public int FailedCount { get; set; }
    public double SuccessRate { get; set; }
    /// <summary>
    /// Each grouped list holds name and count pairs and starts empty rather than null, so callers
    /// can iterate without null checks.
    /// </summary>
    public List<CountByNameDto> ByMaterial { get; set; } = new();
    public List<CountByNameDto> ByAgent { get; set; } = new();
    public List<CountByNameDto> ByUser { get; set; } = new();
    public List<CountByNameDto> ByLocation { get; set; } = new();
    public List<CountByNameDto> ByMembrane { get; set; } = new();
    public List<CountByNameDto> ByDefectReason { get; set; } = new();
    public List<TimeSeriesPointDto> ByDay { get; set; } = new();
    public List<PrintEventListItemDto> Recent { get; set; } = new();
}

public class CountByNameDto
{
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
}

/// <summary>
/// One day of the series; attempts that did not complete are TotalCount minus CompletedCount.
/// </summary>
public class TimeSeriesPointDto
{
    public DateTime Date { get; set; }
    public int TotalCount { get; set; }
    public int CompletedCount { get; set; }
}

public class PrintEventListItemDto
{
    public int Id { get; set; }
    public string? UserEmail { get; set; }
    /// <summary>
    /// Declared nullable but starts as an empty string rather than null.
    /// </summary>
    public string? UserDisplayName { get; set; } = string.Empty;
    public string? LocationName { get; set; }
    public string? AgentName { get; set; }
    public string? MaterialName { get; set; }
    public string? ModelName { get; set; }
    public string MembraneName { get; set; } = string.Empty;
    public PrintEventOutcome Outcome { get; set; }
    public PrintEventSource Source { get; set; }
    /// <summary>
    /// Display text kept next to Source; PrintAnalyticsLabels.SourceDisplayName gives, for example,
    /// "Агент" for Agent.
    /// </summary>
    public string SourceDisplayName { get; set; } = string.Empty;
    public string? ErrorMessage { get; set; }
    public int? DefectReasonId { get; set; }
    public string? DefectReasonName { get; set; }
    public DateTime StartedAt { get; set; }
    public DateTime CompletedAt { get; set; }
}
