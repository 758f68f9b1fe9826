namespace ZaltaRo.Contracts.Dtos;

public class SupportedDevicesCatalogDto
{
    /// <summary>
    /// Empty by default, so the list is never null after construction.
    /// </summary>
    public IReadOnlyList<SupportedDeviceManufacturerGroupDto> Manufacturers { get; set; } = [];
}
