/*
 * Brand record for the external API, linked to a category and carrying a count of its models.
 */
namespace ZaltaRo.Contracts.Dtos.External;

public class ExternalLecaloBrandDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public int LecaloCategoryId { get; set; }
    public int ModelsCount { get; set; }
}
