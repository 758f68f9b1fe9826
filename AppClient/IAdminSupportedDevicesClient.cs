/*
 * Manages supported-device manufacturers and devices for admins through matching list, create,
 * update and delete calls. The list calls take no filters or paging and return whole read-only
 * lists inside a Result. Creating a device yields a detail DTO while the device list holds device
 * DTOs, so a created device and a list entry have different shapes.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IAdminSupportedDevicesClient
    {
        Task<Result<IReadOnlyList<SupportedDeviceManufacturerDto>>> GetManufacturers(
            CancellationToken cancellationToken = default);

        Task<Result<SupportedDeviceManufacturerDto>> CreateManufacturer(
            CreateSupportedDeviceManufacturerRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> UpdateManufacturer(
            int id,
            UpdateSupportedDeviceManufacturerRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> DeleteManufacturer(int id, CancellationToken cancellationToken = default);

        Task<Result<IReadOnlyList<SupportedDeviceDto>>> GetDevices(
            CancellationToken cancellationToken = default);

        Task<Result<SupportedDeviceDetailDto>> CreateDevice(
            CreateSupportedDeviceRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> UpdateDevice(
            int id,
            UpdateSupportedDeviceRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> DeleteDevice(int id, CancellationToken cancellationToken = default);
    }
}
