/*
 * Public device catalogue grouped by manufacturer, each group holding its devices; both lists
 * default to empty.
 */
namespace ZaltaRo.Contracts.Dtos;

public class SupportedDevicesCatalogDto
{
    public IReadOnlyList<SupportedDeviceManufacturerGroupDto> Manufacturers { get; set; } = [];
}

public class SupportedDeviceManufacturerGroupDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public IReadOnlyList<SupportedDevicePublicDto> Devices { get; set; } = [];
}
