/*
 * Wraps the print-job endpoints: CreatePrintJob posts a request, and GetPrintJobStatus reads a job
 * by its Guid. Both go through the shared ApiClient.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class PrintClient : IPrintClient
{
    private ApiClient _client;

    public PrintClient(ApiClient client)
    {
        _client = client;
    }
    
    public async Task<Result<PrintJobDto>> CreatePrintJob(CreatePrintJobRequest request, CancellationToken cancellationToken)
    {
        // Awaits first and then applies ! to the result. This only suppresses the nullability
        // warning, so a null response still reaches the caller as null.
        return (await _client.Request<Dictionary<string, object>, Result<PrintJobDto>>(MethodEnum.Post, "api/print/jobs", null, request, null, cancellationToken))!;
    }
    
    public async Task<Result<PrintJobDto>> GetPrintJobStatus(Guid jobId, CancellationToken cancellationToken)
    {
        return (await _client.Request<Dictionary<string, object>, Result<PrintJobDto>>(MethodEnum.Get, $"api/print/jobs/{jobId}", null, null, null, cancellationToken))!;
    }
}
