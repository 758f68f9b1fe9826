/*
 * Print job state for an app instance: status, optional current phase and error, and creation,
 * update and nullable completion times.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class PrintJobDto
{
    public Guid JobId { get; set; }
    public Guid AppInstanceId { get; set; }
    public PrintJobStatus Status { get; set; }
    public PrintJobPhase? CurrentPhase { get; set; }
    public string? ErrorMessage { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
}
