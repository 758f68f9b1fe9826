/*
 * Returns the path of an uploaded file.
 */
namespace ZaltaRo.Contracts.Dtos;

public class UploadedFileDto
{
    public string Path { get; set; } = string.Empty;
}
