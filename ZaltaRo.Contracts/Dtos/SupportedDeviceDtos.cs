namespace ZaltaRo.Contracts.Dtos;

public class SupportedDeviceManufacturerDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}

/// <summary>
/// Device record for the admin list: the full record with its manufacturer's name.
/// </summary>
public class SupportedDeviceDto : SupportedDeviceDetailDto
{
    public string ManufacturerName { get; set; } = string.Empty;
}
