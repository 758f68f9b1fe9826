/*
 * Lists the available cutters as descriptors and prepares a calibration from a request, returning
 * plain results rather than Result wrappers.
 */
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface ICuttersClient
    {
        Task<IReadOnlyList<CutterDescriptorDto>> ListAsync(CancellationToken cancellationToken = default);

        Task<PrepareCalibrationResult> PrepareCalibrationAsync(PrepareCalibrationRequest request, CancellationToken cancellationToken = default);
    }
}
