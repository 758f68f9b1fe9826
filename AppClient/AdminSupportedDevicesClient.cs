/*
 * Typed wrapper over ApiClient for the admin catalogue of supported device manufacturers and
 * supported devices. Each method forwards one call to ApiClient.Request with an HTTP verb from
 * MethodEnum, a relative route, an optional body and the caller's cancellation token. It hands
 * back that task unchanged, so no await happens here. Both resources follow the same pattern: list
 * and create use the collection route, while update and delete append the numeric id to it.
 * Results arrive wrapped in Result<T>.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class AdminSupportedDevicesClient : IAdminSupportedDevicesClient
{
    /// <summary>
    /// Set once in the constructor and shared by every call; the instance holds no other state.
    /// </summary>
    private readonly ApiClient _client;

    public AdminSupportedDevicesClient(ApiClient client)
    {
        _client = client;
    }

    public Task<Result<IReadOnlyList<SupportedDeviceManufacturerDto>>> GetManufacturers(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<SupportedDeviceManufacturerDto>>>(
            MethodEnum.Get,
            "api/admin/supported-device-manufacturers",
            cancellationToken: cancellationToken);

    public Task<Result<SupportedDeviceManufacturerDto>> CreateManufacturer(CreateSupportedDeviceManufacturerRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<SupportedDeviceManufacturerDto>>(
            MethodEnum.Post,
            "api/admin/supported-device-manufacturers",
            body: request,
            cancellationToken: cancellationToken);

    /// <summary>
    /// Sends PUT to the manufacturer's id route; the Result&lt;bool&gt; reports the outcome, not
    /// the updated manufacturer.
    /// </summary>
    public Task<Result<bool>> UpdateManufacturer(
        int id,
        UpdateSupportedDeviceManufacturerRequest request,
        CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/supported-device-manufacturers/{id}",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> DeleteManufacturer(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/supported-device-manufacturers/{id}",
            cancellationToken: cancellationToken);

    public Task<Result<IReadOnlyList<SupportedDeviceDto>>> GetDevices(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<SupportedDeviceDto>>>(
            MethodEnum.Get,
            "api/admin/supported-devices",
            cancellationToken: cancellationToken);

    /// <summary>
    /// Creation answers with SupportedDeviceDetailDto, a different type from the SupportedDeviceDto
    /// items that GetDevices lists.
    /// </summary>
    public Task<Result<SupportedDeviceDetailDto>> CreateDevice(CreateSupportedDeviceRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<SupportedDeviceDetailDto>>(
            MethodEnum.Post,
            "api/admin/supported-devices",
            body: request,
            cancellationToken: cancellationToken);

    public Task<Result<bool>> UpdateDevice(int id, UpdateSupportedDeviceRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Put,
            $"api/admin/supported-devices/{id}",
            body: request,
            cancellationToken: cancellationToken);

    /// <summary>
    /// Because the task is returned directly, an exception thrown synchronously by Request reaches
    /// the caller at call time rather than inside the task.
    /// </summary>
    public Task<Result<bool>> DeleteDevice(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(
            MethodEnum.Delete,
            $"api/admin/supported-devices/{id}",
            cancellationToken: cancellationToken);
}
