/*
 * Material list entry with its cutting force, speed and optional image path.
 */
namespace ZaltaRo.Contracts.Dtos;

public class LecaloMaterialDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Force { get; set; }
    public int Speed { get; set; }
    public string? ImagePath { get; set; }
}
