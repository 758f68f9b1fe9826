namespace AlviNia.Sdk;

/// <summary>Working mode of the cutter, written to the SetDeviceMode register.</summary>
public enum DeviceMode
{
    Normal = 0,
    Debug = 1,
}
