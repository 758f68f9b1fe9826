using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Responses;

namespace AppClient;

/// <summary>
/// Download returns a stream and an error together as a tuple; check the error before reading the
/// stream.
/// </summary>
public interface ILecaloMembraneFilesClient
{
    /// <summary>
    /// Gets files for a membrane
    /// </summary>
    Task<PagedResult<LecaloMembraneFileDto>> GetFilesByMembraneId(int membraneId, int pageNumber = 1, int pageSize = 10, CancellationToken cancellationToken = default);

    /// <summary>
    /// Downloads a membrane file
    /// </summary>
    Task<(Stream? stream, ErrorResponse? error)> Download(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Prepares a membrane file for printing with automatic file type detection and optional measurement parameters
    /// </summary>
    Task<PrepareForPrintResult> PrepareForPrint(int membraneId, string? cutterId = null, int? materialId = null, CutTypeId cutTypeId = CutTypeId.S,
        double rotationDegrees = 0, bool mirrorX = false, bool mirrorY = false, bool exchangeXY = false,
        bool centerOnSheet = true, bool debugTrace = false, CancellationToken cancellationToken = default);
}
