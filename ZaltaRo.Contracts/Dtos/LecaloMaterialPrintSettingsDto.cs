/*
 * Force and speed pair for a material, fixed once initialised.
 */
namespace ZaltaRo.Contracts.Dtos;

public class LecaloMaterialPrintSettingsDto
{
    public int Force { get; init; }
    public int Speed { get; init; }
}
