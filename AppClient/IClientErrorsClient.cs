/*
 * Sends one client error report and returns the outcome as a boolean Result.
 */
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IClientErrorsClient
    {
        Task<Result<bool>> Record(RecordClientErrorRequest request, CancellationToken cancellationToken = default);
    }
}
