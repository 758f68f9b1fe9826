/*
 * External-API model record, linked to its brand and carrying a count of its membranes.
 */
namespace ZaltaRo.Contracts.Dtos.External;

public class ExternalLecaloModelDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public int LecaloBrandId { get; set; }
    public int MembranesCount { get; set; }
}
