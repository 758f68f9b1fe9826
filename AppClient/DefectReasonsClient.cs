/*
 * Splits defect reasons into an operator list and admin maintenance calls. The operator side reads
 * "api/defect-reasons" into a plain list. The admin side uses "api/admin/defect-reasons" for
 * listing, fetching one by id, create, update and delete, with each reply wrapped in Result.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class DefectReasonsClient : IDefectReasonsClient
{
    private readonly ApiClient _client;

    public DefectReasonsClient(ApiClient client) => _client = client;

    #region Operator-facing

    /// <summary>
    /// A null reply is replaced by an empty list, so the operator side always gets a list back. No
    /// filter parameters are sent from here.
    /// </summary>
    public async Task<List<DefectReasonDto>> GetActiveList(CancellationToken cancellationToken = default)
    {
        var result = await _client.Request<Dictionary<string, object>, List<DefectReasonDto>>(MethodEnum.Get, "api/defect-reasons", cancellationToken: cancellationToken);
        return result ?? new List<DefectReasonDto>();
    }

    #endregion

    #region Admin-facing

    public Task<Result<IReadOnlyList<DefectReasonDetailDto>>> GetAdminList(
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<DefectReasonDetailDto>>>(
            MethodEnum.Get, "api/admin/defect-reasons", cancellationToken: cancellationToken);

    /// <summary>
    /// The id goes only into the path, so GetById(3) reads "api/admin/defect-reasons/3". Update and
    /// Delete address the same path with PUT and DELETE.
    /// </summary>
    public Task<Result<DefectReasonDetailDto>> GetById(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<DefectReasonDetailDto>>(
            MethodEnum.Get, $"api/admin/defect-reasons/{id}", cancellationToken: cancellationToken);

    /// <summary>
    /// Create returns the new reason as a DefectReasonDetailDto, while Update and Delete only
    /// return Result&lt;bool&gt;.
    /// </summary>
    public Task<Result<DefectReasonDetailDto>> Create(CreateDefectReasonRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<DefectReasonDetailDto>>(
            MethodEnum.Post, "api/admin/defect-reasons", body: request, cancellationToken: cancellationToken);

    public Task<Result<bool>> Update(int id, UpdateDefectReasonRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put, $"api/admin/defect-reasons/{id}", body: request, cancellationToken: cancellationToken);

    public Task<Result<bool>> Delete(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete, $"api/admin/defect-reasons/{id}", cancellationToken: cancellationToken);

    #endregion
}
