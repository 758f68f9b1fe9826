/*
 * Uploads a file to the admin files API as multipart form data and returns the outcome as a
 * Result<UploadedFileDto>. UploadImageAsync and UploadCutFileAsync differ only in the relative
 * route they pass to UploadMultipartAsync. UploadMultipartAsync builds the form, posts it with a
 * client from the injected factory to a URL joined onto ApiClient's base URL, and deserializes the
 * JSON reply. Errors raised inside UploadMultipartAsync, including cancellation, come back as
 * failure results instead of exceptions.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;

namespace AppClient;

public class FilesClient : IFilesClient
{
    private readonly ApiClient _apiClient;
    private readonly ICustomHttpClientFactory _httpClientFactory;

    public FilesClient(ApiClient apiClient, ICustomHttpClientFactory httpClientFactory)
    {
        _apiClient = apiClient;
        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// The folder is percent-escaped into the query string, so "my folder" is sent as
    /// folder=my%20folder. This escaping runs before UploadMultipartAsync's try block, so an error
    /// thrown here is not turned into a failure result.
    /// </summary>
    public async Task<Result<UploadedFileDto>> UploadImageAsync(
        Stream fileStream,
        string fileName,
        string contentType,
        string folder = "plotter",
        CancellationToken cancellationToken = default)
    {
        return await UploadMultipartAsync(fileStream, fileName, contentType, $"api/admin/files/upload-image?folder={Uri.EscapeDataString(folder)}", cancellationToken);
    }

    public Task<Result<UploadedFileDto>> UploadCutFileAsync(
        Stream fileStream,
        string fileName,
        string contentType,
        CancellationToken cancellationToken = default)
    {
        return UploadMultipartAsync(fileStream, fileName, contentType, "api/admin/files/upload-cut-file", cancellationToken);
    }

    private async Task<Result<UploadedFileDto>> UploadMultipartAsync(
        Stream fileStream,
        string fileName,
        string contentType,
        string relativeUrl,
        CancellationToken cancellationToken)
    {
        try
        {
            // A new client is created and disposed for every upload. Disposing the StreamContent
            // also disposes the caller's stream, so the caller can't reuse that stream after this
            // call.
            using var client = await _httpClientFactory.CreateClientAsync();
            using var content = new MultipartFormDataContent();
            using var streamContent = new StreamContent(fileStream);
            // A blank or whitespace content type falls back to application/octet-stream. A
            // malformed content type makes MediaTypeHeaderValue throw, and the catch below turns
            // that into a failure.
            streamContent.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrWhiteSpace(contentType)
                ? "application/octet-stream"
                : contentType);

            content.Add(streamContent, "file", fileName);

            var baseUrl = _apiClient.GetBaseUrl();
            // Leading slashes are trimmed so the join adds exactly one slash: "/api/x" and "api/x"
            // both become baseUrl + "/api/x".
            var url = $"{baseUrl}/{relativeUrl.TrimStart('/')}";
            var response = await client.PostAsync(url, content, cancellationToken);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);

            // On a non-success status the body is ignored, and the failure message carries only
            // the numeric status code, such as 413.
            if (!response.IsSuccessStatusCode)
            {
                return Result<UploadedFileDto>.Failure($"Ошибка загрузки ({(int)response.StatusCode})");
            }

            // Case-insensitive matching lets camelCase JSON fill the Result. A literal null body
            // gives the fallback failure, while an empty or malformed body throws and is caught
            // below.
            return JsonSerializer.Deserialize<Result<UploadedFileDto>>(body, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                })
                ?? Result<UploadedFileDto>.Failure("Некорректный ответ сервера");
        }
        catch (Exception ex)
        {
            // Any exception from the try block, including OperationCanceledException from the
            // token, becomes a failure that carries the exception's message.
            return Result<UploadedFileDto>.Failure(ex.Message);
        }
    }
}
