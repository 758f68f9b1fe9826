/*
 * Model list entry with its brand id and name, a membrane count and a visibility flag.
 */
namespace ZaltaRo.Contracts.Dtos;

public class LecaloModelDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string LecaloBrandName { get; set; } = string.Empty;
    public bool IsVisible { get; set; } = true;
    public string? ImagePath { get; set; }
    public int LecaloBrandId { get; set; }
    public int MembranesCount { get; set; }
}
