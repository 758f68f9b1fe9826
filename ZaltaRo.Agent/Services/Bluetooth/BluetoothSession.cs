/*
 * Holds a line-based ASCII conversation with a Bluetooth device over RFCOMM. ConnectAsync opens
 * the link within a timeout and starts a background read loop, and SendAsync writes one command
 * line. The read loop appends all incoming text to a shared buffer and raises Trace for each
 * completed line. ReceiveAsync watches that buffer from its current end until a caller-supplied
 * test accepts the text. DisconnectAsync or Dispose stops the loop and releases the link.
 */
using System.Net.Sockets;
using System.Text;
using AlviNia.Sdk.Transport;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace ZaltaRo.Agent.Services.Bluetooth
{
    /// <summary>
    /// A text session with the plotter over Bluetooth RFCOMM (serial port profile): commands go out
    /// as lines, every received line is passed to the trace subscribers and collected for
    /// ReceiveAsync.
    /// </summary>
    public sealed class BluetoothSession : IDisposable
    {
        private readonly string _address;
        /// <summary>
        /// Everything received since connecting; guarded by _gate because the read loop appends to
        /// it while ReceiveAsync reads from it.
        /// </summary>
        private readonly StringBuilder _received = new();
        private readonly object _gate = new();
        private event Action<string>? Trace;
        private BluetoothClient? _client;
        private NetworkStream? _stream;
        private CancellationTokenSource? _readLoopCancel;

        public BluetoothSession(string address) => _address = address;

        public async Task<bool> ConnectAsync(int timeoutMs)
        {
            try
            {
                _client = new BluetoothClient();
                var connect = Task.Run(() => _client.Connect(BluetoothMacAddress.ToBluetoothAddress(_address), BluetoothService.SerialPort));
                // When the delay wins, the connect keeps running on the thread pool and false is
                // returned; false is also returned when the connect finished but the client is not
                // connected.
                if (await Task.WhenAny(connect, Task.Delay(timeoutMs)) != connect || !_client.Connected)
                    return false;
                await connect;
                _stream = _client.GetStream();
                _readLoopCancel = new CancellationTokenSource();
                // Not awaited; the loop ends on cancellation, end of stream, or an I/O or disposal
                // error.
                _ = Task.Run(() => ReadLoopAsync(_readLoopCancel.Token));
                return true;
            }
            catch (Exception ex) when (ex is SocketException or IOException or InvalidOperationException or FormatException or PlatformNotSupportedException)
            {
                return false;
            }
        }

        public async Task<bool> SendAsync(string command)
        {
            if (_stream == null) return false;
            try
            {
                // ASCII with a CRLF terminator: "PING" goes out as 6 bytes, and each non-ASCII
                // character is sent as '?'.
                var bytes = Encoding.ASCII.GetBytes(command + "\r\n");
                await _stream.WriteAsync(bytes);
                await _stream.FlushAsync();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Collects what arrives from now on until <paramref name="isComplete"/> accepts it or the
        /// time is up; null when nothing arrived.
        /// </summary>
        public async Task<string?> ReceiveAsync(Func<string, bool> isComplete, int timeoutMs)
        {
            int start;
            // Only text arriving after this offset is examined, so earlier replies cannot satisfy
            // the test.
            lock (_gate) start = _received.Length;
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            string text = string.Empty;
            while (DateTime.UtcNow < until)
            {
                lock (_gate) text = _received.ToString(start, _received.Length - start);
                if (text.Length > 0 && isComplete(text)) return text;
                // Checked every 50 ms, so a 1000 ms timeout gives about 20 checks; isComplete is
                // never called on empty text.
                await Task.Delay(50);
            }
            // On timeout, partial text is still returned; null only when nothing arrived at all.
            return text.Length > 0 ? text : null;
        }

        public void SubscribeTrace(Action<string> handler) => Trace += handler;

        public void UnsubscribeTrace(Action<string> handler) => Trace -= handler;

        public Task DisconnectAsync()
        {
            // Cancelling first lets the read loop exit. Clearing _stream also ends its while
            // condition, and an ObjectDisposedException from its pending read is swallowed.
            _readLoopCancel?.Cancel();
            _stream?.Dispose();
            _client?.Close();
            (_stream, _client) = (null, null);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _readLoopCancel?.Cancel();
            _stream?.Dispose();
            _client?.Dispose();
        }

        private async Task ReadLoopAsync(CancellationToken ct)
        {
            var buffer = new byte[512];
            var line = new StringBuilder();
            try
            {
                while (!ct.IsCancellationRequested && _stream != null)
                {
                    int read = await _stream.ReadAsync(buffer, ct);
                    // Zero bytes means the remote side closed the stream.
                    if (read == 0) break;
                    var text = Encoding.ASCII.GetString(buffer, 0, read);
                    lock (_gate) _received.Append(text);
                    foreach (var ch in text)
                    {
                        line.Append(ch);
                        // A line keeps its terminator and may span reads: chunks "OK\r" and "\nRE"
                        // trace "OK\r\n" and keep "RE" for later.
                        if (ch != '\n') continue;
                        Trace?.Invoke(line.ToString());
                        line.Clear();
                    }
                }
            }
            catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException)
            {
            }
            // A trailing partial line is still traced once the loop ends.
            if (line.Length > 0) Trace?.Invoke(line.ToString());
        }
    }
}
