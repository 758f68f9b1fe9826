/*
 * Public view of a device: no manufacturer id or sort order, but the protocol id paired with its
 * display name.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class SupportedDevicePublicDto
{
    public int Id { get; set; }
    public string Model { get; set; } = string.Empty;
    public string Protocol { get; set; } = string.Empty;
    public string ProtocolDisplayName { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? AdditionalInfo { get; set; }
    public DeviceSupportStatus SupportStatus { get; set; }
}
