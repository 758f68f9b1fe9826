/*
 * External-API material record with cutting force, speed and an optional image path.
 */
namespace ZaltaRo.Contracts.Dtos.External;

public class ExternalLecaloMaterialDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Force { get; set; }
    public int Speed { get; set; }
    public string? ImagePath { get; set; }
}
