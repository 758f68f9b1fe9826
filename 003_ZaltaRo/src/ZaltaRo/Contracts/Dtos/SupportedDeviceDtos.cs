using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class SupportedDeviceManufacturerDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}

/// <summary>
/// Device record for the admin list, with its manufacturer's name.
/// </summary>
public class SupportedDeviceDto
{
    public int Id { get; set; }
    public int ManufacturerId { get; set; }
    public string ManufacturerName { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Protocol { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? AdditionalInfo { get; set; }
    public int SortOrder { get; set; }
    public DeviceSupportStatus SupportStatus { get; set; }
}
