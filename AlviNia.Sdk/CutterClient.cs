/*
 * Wraps an ICutterTransport in a request/reply layer in which every public transport call holds
 * one single-slot semaphore, so writes and reads from different callers never interleave.
 * SendAsync builds a frame with a new counter value, writes it and reads what arrives within a
 * timeout. It puts those bytes after any bytes left from the previous exchange, parses the first
 * valid reply and retries on silence or bad data. Bytes after the parsed reply are kept in _rxTail
 * for the next read. The typed read helpers, ReadDeviceInfoAsync and the Set and action methods
 * all go through SendAsync.
 */
using System.Text;
using AlviNia.Sdk.Commands;
using AlviNia.Sdk.Protocol;
using AlviNia.Sdk.Transport;

namespace AlviNia.Sdk;

/// <summary>
/// Высокоуровневый клиент для резака AlviNia.
/// Сериализует I/O, повторяет запросы при таймаутах и валидирует ответы.
/// </summary>
public sealed class CutterClient : IDisposable
{
    private readonly ICutterTransport _transport;
    private readonly int _defaultReadTimeoutMs;
    private readonly FrameCounter _counter = new();
    /// <summary>
    /// SendAsync holds this across all its retries, so other callers wait for the whole exchange.
    /// With the defaults and three timeouts that is 3 × 1500 ms of reads plus 200 + 300 + 400 ms of
    /// back-off, 5400 ms in all.
    /// </summary>
    private readonly SemaphoreSlim _ioLock = new(1, 1);
    /// <summary>
    /// Unparsed bytes left after the last reply. SendAsync and ReadAvailableAsync put them before
    /// new data and clear this field, while ConnectAsync and DiscardReceiveTail drop them.
    /// </summary>
    private byte[] _rxTail = Array.Empty<byte>();

    public CutterClient(ICutterTransport transport, int defaultReadTimeoutMs = 1500)
    {
        _transport = transport ?? throw new ArgumentNullException(nameof(transport));
        // Used by SendAsync whenever no timeout is passed; its range is not checked.
        _defaultReadTimeoutMs = defaultReadTimeoutMs;
    }

    public ICutterTransport Transport => _transport;
    public bool IsConnected => _transport.IsConnected;

    /// <summary>Сбросить хвост ответа.</summary>
    public void DiscardReceiveTail() => _rxTail = Array.Empty<byte>();

    public async Task ConnectAsync(CancellationToken ct = default)
    {
        // Cleared before connecting so bytes from an earlier session are not parsed as the start
        // of the first reply.
        _rxTail = Array.Empty<byte>();
        await _transport.ConnectAsync(ct).ConfigureAwait(false);
    }

    public Task DisconnectAsync() => _transport.DisconnectAsync();

    /// <summary>
    /// «Будим» линк принудительным запросом во время прогрева.
    /// </summary>
    public async Task WarmUpLinkAsync(CancellationToken ct = default)
    {
        // These bytes are written as given, not built through CutterCommand.Build, and take no
        // counter value.
        byte[] warm = Encoding.ASCII.GetBytes("^CS");
        await _ioLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await _transport.WriteAsync(warm, ct).ConfigureAwait(false);
            await Task.Delay(80, ct).ConfigureAwait(false);
            // Whatever arrives in the 800 ms window is read and discarded; it is not added to
            // _rxTail.
            await _transport.ReadAvailableAsync(timeoutMs: 800, ct: ct).ConfigureAwait(false);
            await Task.Delay(120, ct).ConfigureAwait(false);
        }
        finally
        {
            _ioLock.Release();
        }
    }

    public async Task<ReplyFrame> SendAsync(CutterCommand cmd, int? timeoutMs = null, int retries = 3, CancellationToken ct = default)
    {
        int t = timeoutMs ?? _defaultReadTimeoutMs;
        await _ioLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            Exception? last = null;
            // retries counts total attempts, not extra ones. The default 3 sends the command at
            // most three times, and 0 or less sends nothing and throws the generic exception
            // below.
            for (int attempt = 0; attempt < retries; attempt++)
            {
                // Each attempt builds the frame again with a new value from _counter.Next().
                byte[] packet = cmd.Build(_counter.Next(), 1);
                await _transport.WriteAsync(packet, ct).ConfigureAwait(false);
                byte[] raw = await _transport.ReadAvailableAsync(t, ct: ct).ConfigureAwait(false);
                // PrependRxTail also clears _rxTail, so on the paths below that do not call
                // SaveRxTail, leftover bytes from an earlier exchange are dropped.
                byte[] data = PrependRxTail(raw);
                if (data.Length == 0)
                {
                    last = new ProtocolException($"Таймаут чтения для {CmdConstants.Name(cmd.Cmd)} (попытка {attempt + 1}/{retries})");
                    // Back-off grows with the attempt: 200, 300 and 400 ms after attempts 0, 1 and
                    // 2.
                    await Task.Delay(200 + attempt * 100, ct).ConfigureAwait(false);
                    continue;
                }
                if (PacketParser.TryConsumeFirstValid(data, out ReplyFrame reply, out int consumed))
                {
                    // A late reply to an earlier attempt can come together with the retry's reply:
                    // the replies to this command that follow are taken too, the last one counts.
                    while (PacketParser.TryConsumeFirstValid(data[consumed..], out ReplyFrame next, out int more) && next.Cmd == reply.Cmd)
                    {
                        reply = next;
                        consumed += more;
                    }
                    // Only the bytes after the parsed frames are kept; nothing is kept when the
                    // frames used the whole buffer.
                    SaveRxTail(data, consumed);
                    return reply;
                }
                // Parsed a second time only to get an error text and the raw hex for the
                // exception. These bytes are not kept in _rxTail, and the wait before the next
                // attempt is a fixed 200 ms.
                var parsed = PacketParser.ParseFirstValid(data);
                last = new ProtocolException($"Невалидный ответ для {CmdConstants.Name(cmd.Cmd)}: {parsed.ErrorMessage}. RAW={Convert.ToHexString(data)}");
                await Task.Delay(200, ct).ConfigureAwait(false);
            }
            // last is null only when the loop ran zero times.
            throw last ?? new ProtocolException("Не удалось получить ответ для " + CmdConstants.Name(cmd.Cmd));
        }
        finally
        {
            _ioLock.Release();
        }
    }

    public async Task SendNoReplyAsync(CutterCommand cmd, CancellationToken ct = default)
    {
        // The frame and its counter value are taken before the lock, so only the write is
        // serialized. No reply is read or parsed here.
        byte[] packet = cmd.Build(_counter.Next(), 1);
        await _ioLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await _transport.WriteAsync(packet, ct).ConfigureAwait(false);
        }
        finally
        {
            _ioLock.Release();
        }
    }

    public async Task SendRawAsync(byte[] raw, CancellationToken ct = default)
    {
        await _ioLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Bytes go out unchanged, with no framing or counter, and _rxTail is left as it is.
            await _transport.WriteAsync(raw, ct).ConfigureAwait(false);
        }
        finally
        {
            _ioLock.Release();
        }
    }

    public async Task<byte[]> ReadAvailableAsync(int timeoutMs, CancellationToken ct = default)
    {
        await _ioLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // A stored tail is handed out first, but the transport is still read with timeoutMs.
            // The result is the tail followed by the new bytes, or the tail alone if nothing
            // arrives.
            if (_rxTail.Length > 0)
            {
                byte[] prefix = _rxTail;
                _rxTail = Array.Empty<byte>();
                byte[] rest = await _transport.ReadAvailableAsync(timeoutMs, ct: ct).ConfigureAwait(false);
                if (rest.Length == 0)
                    return prefix;
                byte[] joined = new byte[prefix.Length + rest.Length];
                Buffer.BlockCopy(prefix, 0, joined, 0, prefix.Length);
                Buffer.BlockCopy(rest, 0, joined, prefix.Length, rest.Length);
                return joined;
            }
            return await _transport.ReadAvailableAsync(timeoutMs, ct: ct).ConfigureAwait(false);
        }
        finally
        {
            _ioLock.Release();
        }
    }

    public async Task<short> ReadInt16Async(CutterCommand cmd, CancellationToken ct = default)
    {
        var r = await SendAsync(cmd, ct: ct).ConfigureAwait(false);
        if (r.Payload.Length < 2)
            throw new ProtocolException($"{CmdConstants.Name(cmd.Cmd)}: payload <2 байт ({r.Payload.Length})");
        // Big-endian with sign: payload {0x01, 0x2C} gives 300, and {0xFF, 0xFE} gives 0xFFFE,
        // which the cast to short turns into -2. Bytes past the second are ignored.
        return (short)((r.Payload[0] << 8) | r.Payload[1]);
    }

    public async Task<byte> ReadByteAsync(CutterCommand cmd, CancellationToken ct = default)
    {
        var r = await SendAsync(cmd, ct: ct).ConfigureAwait(false);
        if (r.Payload.Length < 1)
            throw new ProtocolException($"{CmdConstants.Name(cmd.Cmd)}: пустой payload");
        // Bytes after the first are ignored.
        return r.Payload[0];
    }

    public async Task<string> ReadAsciiAsync(CutterCommand cmd, CancellationToken ct = default)
    {
        var r = await SendAsync(cmd, ct: ct).ConfigureAwait(false);
        // Leading and trailing whitespace is removed. An empty payload gives an empty string
        // rather than an exception.
        return Encoding.ASCII.GetString(r.Payload).Trim();
    }

    /// <summary>Полный снимок устройства — читает все регистры.</summary>
    public async Task<DeviceInfo> ReadDeviceInfoAsync(CancellationToken ct = default)
    {
        // Twelve requests go out one after another, each through SendAsync with its own lock and
        // retries. The first one that fails throws, and no DeviceInfo is returned.
        byte status = await ReadByteAsync(new ReadDeviceStatus(), ct).ConfigureAwait(false);
        var idReply = await SendAsync(new ReadDeviceId(), ct: ct).ConfigureAwait(false);
        // Bluetooth: C + последние 4 hex-символа.
        string idHex = Convert.ToHexString(idReply.Payload);
        // Convert.ToHexString gives uppercase hex, two characters per byte: payload {0x12, 0x34,
        // 0xAB, 0xCD} gives "1234ABCD" and then "CABCD". A one-byte or empty payload gives an
        // empty string.
        string bluetoothNumber = idHex.Length >= 4 ? "C" + idHex[^4..] : string.Empty;
        string softVersion = await ReadAsciiAsync(new ReadSoftVersion(), ct).ConfigureAwait(false);
        string hardwareVersion = await ReadAsciiAsync(new ReadHardwareVersion(), ct).ConfigureAwait(false);
        short speed = await ReadInt16Async(new ReadSpeed(), ct).ConfigureAwait(false);
        short pressure = await ReadInt16Async(new ReadPressure(), ct).ConfigureAwait(false);
        short baseX = await ReadInt16Async(new ReadBaseX(), ct).ConfigureAwait(false);
        short baseY = await ReadInt16Async(new ReadBaseY(), ct).ConfigureAwait(false);
        short scaleX = await ReadInt16Async(new ReadScaleX(), ct).ConfigureAwait(false);
        short scaleY = await ReadInt16Async(new ReadScaleY(), ct).ConfigureAwait(false);
        byte autoPager = await ReadByteAsync(new ReadAutoPager(), ct).ConfigureAwait(false);
        byte light = await ReadByteAsync(new ReadLight(), ct).ConfigureAwait(false);
        return new DeviceInfo
        {
            DeviceIdHex = idHex,
            BluetoothNumber = bluetoothNumber,
            SoftVersion = softVersion,
            HardwareVersion = hardwareVersion,
            Speed = speed,
            Pressure = pressure,
            BaseX = baseX,
            BaseY = baseY,
            ScaleX = scaleX,
            ScaleY = scaleY,
            AutoPager = autoPager,
            Light = light,
            Status = status,
        };
    }

    // ---- Высокоуровневые команды ----

    public Task<ReplyFrame> SetSpeedAsync(int value, CancellationToken ct = default) => SendAsync(new WriteSpeed(value), ct: ct);
    public Task<ReplyFrame> SetPressureAsync(int value, CancellationToken ct = default) => SendAsync(new WritePressure(value), ct: ct);
    public Task<ReplyFrame> SetBaseXAsync(int value, CancellationToken ct = default) => SendAsync(new WriteBaseX(value), ct: ct);
    public Task<ReplyFrame> SetBaseYAsync(int value, CancellationToken ct = default) => SendAsync(new WriteBaseY(value), ct: ct);
    public Task<ReplyFrame> SetScaleXAsync(int value, CancellationToken ct = default) => SendAsync(new WriteScaleX(value), ct: ct);
    public Task<ReplyFrame> SetScaleYAsync(int value, CancellationToken ct = default) => SendAsync(new WriteScaleY(value), ct: ct);
    public Task<ReplyFrame> SetAutoPagerAsync(bool on, CancellationToken ct = default) => SendAsync(new WriteAutoPager(on), ct: ct);
    public Task<ReplyFrame> SetLightAsync(byte level, CancellationToken ct = default) => SendAsync(new WriteLight(level), ct: ct);
    /// <summary>
    /// The enum is sent as its int value.
    /// </summary>
    public Task<ReplyFrame> SetDeviceModeAsync(DeviceMode mode, CancellationToken ct = default) => SendAsync(new WriteDeviceMode((int)mode), ct: ct);
    public Task<ReplyFrame> SetLedAsync(bool isOpen, CancellationToken ct = default) => SendAsync(new WriteLedOpen(isOpen), ct: ct);
    public Task<ReplyFrame> SetLeftSpeedAsync(int value, CancellationToken ct = default) => SendAsync(new WriteLeftSpeed(value), ct: ct);
    public Task<ReplyFrame> SetLeftPressureAsync(int value, CancellationToken ct = default) => SendAsync(new WriteLeftPressure(value), ct: ct);

    /// <summary>
    /// These actions go through SendAsync like the setters. An attempt whose reply is late or lost
    /// is sent again, so the device may receive the same action more than once.
    /// </summary>
    public Task<ReplyFrame> CutStartAsync(CancellationToken ct = default) => SendAsync(WriteDeviceStatus.CS(), ct: ct);
    public Task<ReplyFrame> CutEndAsync(CancellationToken ct = default) => SendAsync(WriteDeviceStatus.DS(), ct: ct);
    public Task<ReplyFrame> PrepareAsync(CancellationToken ct = default) => SendAsync(WriteDeviceStatus.Prepare(), ct: ct);
    public Task<ReplyFrame> TestCutAsync(CancellationToken ct = default) => SendAsync(new WriteTestCut(), ct: ct);

    public Task<ReplyFrame> ShutdownAsync(CancellationToken ct = default) => SendAsync(new WriteShutdown(), ct: ct);
    public Task<ReplyFrame> RebootAsync(CancellationToken ct = default) => SendAsync(new WriteRestart(), ct: ct);
    public Task<ReplyFrame> InitBtAsync(CancellationToken ct = default) => SendAsync(new InitBt(), ct: ct);
    public Task<ReplyFrame> ResetBtAsync(CancellationToken ct = default) => SendAsync(new ResetBt(), ct: ct);

    /// <summary>Прочитать случайное число от прибора.</summary>
    public async Task<byte> ReadRandomAsync(CancellationToken ct = default, int? timeoutMs = null)
    {
        // A null timeoutMs falls back to the client default inside SendAsync.
        var r = await SendAsync(new ReadRandom(), timeoutMs, ct: ct).ConfigureAwait(false);
        if (r.Payload.Length < 1)
            throw new ProtocolException("ReadRandom: пустой payload");
        return r.Payload[0];
    }

    public void Dispose()
    {
        // The transport is disposed first, then the semaphore that every I/O method waits on.
        _transport.Dispose();
        _ioLock.Dispose();
    }

    /// <summary>
    /// Joins the stored tail and new bytes in that order and clears the tail. For example, a 3-byte
    /// tail and 10 new bytes give a 13-byte buffer; with no new bytes, the tail itself is returned.
    /// </summary>
    private byte[] PrependRxTail(byte[] rawIncoming)
    {
        if (_rxTail.Length == 0)
            return rawIncoming;
        if (rawIncoming.Length == 0)
        {
            var tail = _rxTail;
            _rxTail = Array.Empty<byte>();
            return tail;
        }
        var combined = new byte[_rxTail.Length + rawIncoming.Length];
        Buffer.BlockCopy(_rxTail, 0, combined, 0, _rxTail.Length);
        Buffer.BlockCopy(rawIncoming, 0, combined, _rxTail.Length, rawIncoming.Length);
        _rxTail = Array.Empty<byte>();
        return combined;
    }

    /// <summary>
    /// Keeps the bytes after the parsed frames: 20 bytes with 14 consumed leave a 6-byte tail. When
    /// everything was consumed, _rxTail stays as PrependRxTail left it, empty.
    /// </summary>
    private void SaveRxTail(byte[] raw, int consumed)
    {
        if (consumed < raw.Length)
            _rxTail = raw.AsSpan(consumed).ToArray();
    }
}
