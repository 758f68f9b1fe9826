// Stand-in for InTheHand.Net.Sockets.BluetoothClient and its companions (the InTheHand.Net.Bluetooth
// package is not served here, and the Bluetooth radio is a device): a machine without a radio. A
// scan finds no devices and a connection is refused.
using System.Net.Sockets;

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    public sealed class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress deviceAddress, string deviceName)
        {
            DeviceAddress = deviceAddress;
            DeviceName = deviceName;
        }

        public BluetoothAddress DeviceAddress { get; }
        public string DeviceName { get; }
    }

    public sealed class BluetoothClient : IDisposable
    {
        public bool Connected => false;

        public IReadOnlyCollection<BluetoothDeviceInfo> DiscoverDevices() => Array.Empty<BluetoothDeviceInfo>();

        public void Connect(BluetoothAddress address, Guid service) =>
            throw new SocketException((int)SocketError.HostUnreachable);

        public NetworkStream GetStream() => throw new InvalidOperationException("Not connected.");

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
