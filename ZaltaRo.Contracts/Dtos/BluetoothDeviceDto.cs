namespace ZaltaRo.Contracts.Dtos;

/// <summary>A Bluetooth device found by a scan or saved as the plotter.</summary>
public class BluetoothDeviceDto
{
    public string Name { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
}
