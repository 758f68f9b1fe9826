/*
 * Full device record with manufacturer id, protocol id, sort order and support status.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class SupportedDeviceDetailDto
{
    public int Id { get; set; }
    public int ManufacturerId { get; set; }
    public string Model { get; set; } = string.Empty;
    /// <summary>
    /// Holds a protocol id, which CutterProtocolLabels.IsValid can check.
    /// </summary>
    public string Protocol { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? AdditionalInfo { get; set; }
    public int SortOrder { get; set; }
    public DeviceSupportStatus SupportStatus { get; set; }
}
