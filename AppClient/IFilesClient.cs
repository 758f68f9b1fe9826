/*
 * Uploads a caller-supplied stream with its file name and content type, either as an image into a
 * folder that defaults to "plotter" or as a cut file.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace AppClient
{
    public interface IFilesClient
    {
        Task<Result<UploadedFileDto>> UploadImageAsync(
            Stream fileStream,
            string fileName,
            string contentType,
            string folder = "plotter",
            CancellationToken cancellationToken = default);

        Task<Result<UploadedFileDto>> UploadCutFileAsync(
            Stream fileStream,
            string fileName,
            string contentType,
            CancellationToken cancellationToken = default);
    }
}
