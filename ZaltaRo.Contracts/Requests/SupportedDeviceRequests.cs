/*
 * Request bodies for creating and updating supported device manufacturers and supported devices.
 * Each create request has exactly the same fields as its matching update request.
 */
namespace ZaltaRo.Contracts.Requests;

public class CreateSupportedDeviceManufacturerRequest
{
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}

public class UpdateSupportedDeviceManufacturerRequest
{
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}

public class CreateSupportedDeviceRequest
{
    /// <summary>
    /// ManufacturerId links the device to a manufacturer.
    /// </summary>
    public int ManufacturerId { get; set; }
    /// <summary>
    /// Model and Protocol start as empty strings rather than null, while ImagePath and
    /// AdditionalInfo may stay null.
    /// </summary>
    public string Model { get; set; } = string.Empty;
    public string Protocol { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? AdditionalInfo { get; set; }
    public int SortOrder { get; set; }
    public Enums.DeviceSupportStatus SupportStatus { get; set; }
}

public class UpdateSupportedDeviceRequest
{
    /// <summary>
    /// The fields mirror CreateSupportedDeviceRequest one for one, so they default to the same
    /// values.
    /// </summary>
    public int ManufacturerId { get; set; }
    public string Model { get; set; } = string.Empty;
    public string Protocol { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? AdditionalInfo { get; set; }
    public int SortOrder { get; set; }
    public Enums.DeviceSupportStatus SupportStatus { get; set; }
}
