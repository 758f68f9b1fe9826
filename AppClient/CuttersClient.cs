/*
 * Lists cutters and asks the server to prepare a calibration, each as a single call on the shared
 * ApiClient.
 */
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class CuttersClient : ICuttersClient
{
    #region Fields

    private readonly ApiClient _client;

    #endregion

    #region Constructors

    public CuttersClient(ApiClient client) => _client = client;

    #endregion

    #region Public Methods

    public async Task<IReadOnlyList<CutterDescriptorDto>> ListAsync(CancellationToken cancellationToken = default)
    {
        // ConfigureAwait(false) lets the rest of the method run off the caller's synchronization
        // context. A null reply is replaced by an empty list, so this method never returns null.
        var result = await _client.Request<Dictionary<string, object>, List<CutterDescriptorDto>>(
            MethodEnum.Get, "api/cutters", cancellationToken: cancellationToken).ConfigureAwait(false);
        return result ?? new List<CutterDescriptorDto>();
    }

    /// <summary>
    /// This is the only call in these clients that passes the request class itself as Request's
    /// first type argument, where the others pass Dictionary&lt;string, object&gt;.
    /// </summary>
    public Task<PrepareCalibrationResult> PrepareCalibrationAsync(
        PrepareCalibrationRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<PrepareCalibrationRequest, PrepareCalibrationResult>(
            MethodEnum.Post, "api/cutters/prepare-calibration",
            body: request, cancellationToken: cancellationToken);

    #endregion
}
