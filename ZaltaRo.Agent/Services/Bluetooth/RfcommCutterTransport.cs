/*
 * Implements the AlviNia SDK's cutter transport over a Bluetooth RFCOMM serial-port stream.
 * ConnectAsync opens the client and its stream. WriteAsync and ReadAvailableAsync need that stream
 * and throw IOException without it. DisconnectAsync or Dispose release the stream and client.
 */
using System.Net.Sockets;
using AlviNia.Sdk.Transport;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace ZaltaRo.Agent.Services.Bluetooth
{
    /// <summary>The AlviNia SDK's byte link over an RFCOMM (serial port profile) stream to a Bluetooth device.</summary>
    public sealed class RfcommCutterTransport : ICutterTransport
    {
        private readonly string _address;
        private BluetoothClient? _client;
        private NetworkStream? _stream;

        public RfcommCutterTransport(string address) => _address = address;

        /// <summary>
        /// Needs both a connected client and an open stream; false before ConnectAsync and after
        /// DisconnectAsync.
        /// </summary>
        public bool IsConnected => _client?.Connected == true && _stream != null;

        public async Task ConnectAsync(CancellationToken ct = default)
        {
            _client = new BluetoothClient();
            var address = BluetoothMacAddress.ToBluetoothAddress(_address);
            // The token only stops the blocking connect from starting; once it runs, it completes
            // or throws regardless.
            await Task.Run(() => _client.Connect(address, BluetoothService.SerialPort), ct);
            _stream = _client.GetStream();
        }

        public Task DisconnectAsync()
        {
            _stream?.Dispose();
            _client?.Close();
            (_stream, _client) = (null, null);
            return Task.CompletedTask;
        }

        public async Task WriteAsync(byte[] data, CancellationToken ct = default)
        {
            var stream = _stream ?? throw new IOException("Нет подключения.");
            await stream.WriteAsync(data, ct);
            await stream.FlushAsync(ct);
        }

        public async Task<byte[]> ReadAvailableAsync(int timeoutMs, CancellationToken ct = default)
        {
            var stream = _stream ?? throw new IOException("Нет подключения.");
            var buffer = new byte[4096];
            // Linked to the caller's token, so the filter below can tell a timeout from a caller
            // cancellation.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(timeoutMs);
            int read;
            try
            {
                read = await stream.ReadAsync(buffer, timeout.Token);
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                // A timeout alone yields an empty array; a cancellation by the caller is rethrown.
                return [];
            }
            using var received = new MemoryStream();
            received.Write(buffer, 0, read);
            // After the first chunk, bytes already buffered are drained without waiting: with 6000
            // bytes buffered, the first read may take 4096 and this loop the remaining 1904. A
            // closed stream (read 0) skips the loop and yields an empty array.
            while (read > 0 && stream.DataAvailable)
            {
                read = stream.Read(buffer, 0, buffer.Length);
                received.Write(buffer, 0, read);
            }
            return received.ToArray();
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _client?.Dispose();
        }
    }
}
