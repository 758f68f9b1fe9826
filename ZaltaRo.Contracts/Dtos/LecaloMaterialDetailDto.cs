/*
 * Material details with force and speed, plus a local image path next to the ImagePath field.
 */
namespace ZaltaRo.Contracts.Dtos;

public class LecaloMaterialDetailDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Force { get; set; }
    public int Speed { get; set; }
    public string? ImagePath { get; set; }
    public string? LocalImagePath { get; set; }
}
