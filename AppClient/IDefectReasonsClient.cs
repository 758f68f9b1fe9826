/*
 * Reads and maintains defect reasons. GetActiveList returns a plain list of short DTOs. The admin
 * list, lookup and create calls return detail DTOs inside a Result, and update and delete report a
 * boolean Result.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IDefectReasonsClient
    {
        Task<List<DefectReasonDto>> GetActiveList(CancellationToken cancellationToken = default);
        Task<Result<IReadOnlyList<DefectReasonDetailDto>>> GetAdminList(CancellationToken cancellationToken = default);
        Task<Result<DefectReasonDetailDto>> GetById(int id, CancellationToken cancellationToken = default);
        Task<Result<DefectReasonDetailDto>> Create(CreateDefectReasonRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> Update(int id, UpdateDefectReasonRequest request, CancellationToken cancellationToken = default);
        Task<Result<bool>> Delete(int id, CancellationToken cancellationToken = default);
    }
}
