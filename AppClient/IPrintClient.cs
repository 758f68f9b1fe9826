using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

/// <summary>
/// Takes no default for the cancellation token, unlike the other clients, so every caller must pass
/// one.
/// </summary>
public interface IPrintClient
{
    /// <summary>
    /// Creates a new print job
    /// </summary>
    Task<Result<PrintJobDto>> CreatePrintJob(CreatePrintJobRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Gets status of a print job
    /// </summary>
    Task<Result<PrintJobDto>> GetPrintJobStatus(Guid jobId, CancellationToken cancellationToken);
}
