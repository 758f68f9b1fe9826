/*
 * Works with files attached to a lecalo membrane through ApiClient. It can page through a
 * membrane's files, download one file as a stream, or request a prepare-for-print result for a
 * membrane. The list and prepare calls use Request with a query dictionary. Download goes through
 * GetStreamAsync and returns its stream-or-error pair unchanged.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Responses;

namespace AppClient;

public class LecaloMembraneFilesClient : ILecaloMembraneFilesClient
{
    private ApiClient _client;

    public LecaloMembraneFilesClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<PagedResult<LecaloMembraneFileDto>> GetFilesByMembraneId(
        int membraneId,
        int pageNumber = 1,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        // Only paging goes into the query. The membrane id is part of the route.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(pageNumber), pageNumber },
            { nameof(pageSize), pageSize }
        };

        return await _client.Request<Dictionary<string, object>, PagedResult<LecaloMembraneFileDto>>(
            MethodEnum.Get,
            $"api/lecalo-membrane/files/by-membrane/{membraneId}",
            queryParams,
            cancellationToken: cancellationToken
        );
    }

    /// <summary>
    /// GetStreamAsync gets null for both of its middle arguments and returns a tuple of a stream
    /// and an ErrorResponse, either of which may be null.
    /// </summary>
    public async Task<(Stream? stream, ErrorResponse? error)> Download(int id, CancellationToken cancellationToken = default)
    {
        return await _client.GetStreamAsync(
            $"api/lecalo-membrane/files/{id}/download",
            null,
            null,
            cancellationToken
        );
    }

    /// <summary>
    /// Sent as a GET even though it prepares output. The defaults mean cut type S, no rotation, no
    /// mirroring, no XY exchange, centering on the sheet, and no debug trace.
    /// </summary>
    public async Task<PrepareForPrintResult> PrepareForPrint(
        int membraneId,
        string? cutterId = null,
        int? materialId = null,
        CutTypeId cutTypeId = CutTypeId.S,
        double rotationDegrees = 0,
        bool mirrorX = false,
        bool mirrorY = false,
        bool exchangeXY = false,
        bool centerOnSheet = true,
        bool debugTrace = false,
        CancellationToken cancellationToken = default)
    {
        // All nine options are always put into the dictionary, including cutterId and materialId
        // when they are null. cutTypeId is stored as the enum value itself, so its text form
        // depends on how ApiClient writes query values.
        var queryParams = new Dictionary<string, object>
        {
            { nameof(cutterId), cutterId },
            { nameof(materialId), materialId },
            { nameof(cutTypeId), cutTypeId },
            { nameof(rotationDegrees), rotationDegrees },
            { nameof(mirrorX), mirrorX },
            { nameof(mirrorY), mirrorY },
            { nameof(exchangeXY), exchangeXY },
            { nameof(centerOnSheet), centerOnSheet },
            { nameof(debugTrace), debugTrace }
        };

        return await _client.Request<Dictionary<string, object>, PrepareForPrintResult>(
            MethodEnum.Get,
            $"api/lecalo-membrane/files/by-membrane/{membraneId}/prepare-for-print",
            queryParams,
            cancellationToken: cancellationToken
        );
    }
}
