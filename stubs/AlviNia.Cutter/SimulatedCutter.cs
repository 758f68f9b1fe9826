// Stand-in for the AlviNia cutting plotter (a device): an ICutterTransport that plays the device's
// side of the SDK's frame format. It keeps its registers, answers each frame with a reply frame,
// pushes a random byte (0x82) when a job starts, unscrambles and collects the PLT chunks, signals
// FD when its buffer fills, FC when it drains and FE000000 when the job's data is complete.
using System.Diagnostics;
using System.Text;
using AlviNia.Sdk;
using AlviNia.Sdk.Commands;
using AlviNia.Sdk.Protocol;
using AlviNia.Sdk.Transport;

namespace AlviNia.Cutter;

public sealed class SimulatedCutter : ICutterTransport
{
    private readonly object _gate = new();
    private readonly List<byte> _output = new();
    private readonly Dictionary<byte, byte[]> _registers = new();
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private List<byte>? _job;
    private byte _random;
    private int _expectedPacket;
    private int _chunksInBuffer;
    private long _lastChunkAt;
    private long _bufferFullAt = -1;
    private bool _completeSent;

    public SimulatedCutter(byte[]? deviceId = null, string softVersion = "SIM-SW 1.0", string hardwareVersion = "SIM-HW 1.0")
    {
        _registers[CmdConstants.ReadStatus] = [0];
        _registers[CmdConstants.ReadId] = deviceId ?? [0x41, 0x4E, 0x00, 0x01, 0x12, 0xAB];
        _registers[CmdConstants.ReadSoftVersion] = Encoding.ASCII.GetBytes(softVersion);
        _registers[CmdConstants.ReadHardwareVersion] = Encoding.ASCII.GetBytes(hardwareVersion);
        foreach (var (register, value) in new[] { (CmdConstants.ReadSpeed, 300), (CmdConstants.ReadPressure, 120), (CmdConstants.ReadBaseX, 0),
                     (CmdConstants.ReadBaseY, 0), (CmdConstants.ReadScaleX, 1000), (CmdConstants.ReadScaleY, 1000),
                     (CmdConstants.ReadLeftSpeed, 300), (CmdConstants.ReadLeftPressure, 120) })
            _registers[register] = [(byte)(value >> 8), (byte)value];
        _registers[CmdConstants.ReadAutoPager] = [0];
        _registers[CmdConstants.ReadLight] = [1];
        _registers[CmdConstants.ReadDeviceMode] = [0];
    }

    /// <summary>Chunks the buffer holds before it says FD.</summary>
    public int BufferChunks { get; set; } = 64;
    /// <summary>How long a full buffer takes to drain before FC.</summary>
    public int DrainMs { get; set; } = 100;
    /// <summary>A job's data counts as complete when no chunk came for this long.</summary>
    public int CompleteAfterIdleMs { get; set; } = 1000;
    /// <summary>At most this many bytes per read (0: all that is waiting).</summary>
    public int MaxReadBytes { get; set; }
    /// <summary>The device answers nothing.</summary>
    public bool Silent { get; set; }
    /// <summary>Replies carry a wrong checksum.</summary>
    public bool CorruptReplies { get; set; }

    /// <summary>The unscrambled data of each finished job.</summary>
    public List<byte[]> Jobs { get; } = new();
    /// <summary>Status writes received, by their payload (CS, DS, PR).</summary>
    public List<string> StatusWrites { get; } = new();
    /// <summary>What the device found wrong in what it was sent.</summary>
    public List<string> Errors { get; } = new();
    public int BufferFullCount { get; private set; }
    public byte LastRandom => _random;

    public bool IsConnected { get; private set; }

    public Task ConnectAsync(CancellationToken ct = default)
    {
        IsConnected = true;
        return Task.CompletedTask;
    }

    public Task DisconnectAsync()
    {
        IsConnected = false;
        return Task.CompletedTask;
    }

    public Task WriteAsync(byte[] data, CancellationToken ct = default)
    {
        if (!IsConnected) throw new IOException("Not connected.");
        lock (_gate)
        {
            if (TryReadFrame(data, out var cmd, out var payload)) Handle(cmd, payload);
            else if (_job != null) ReceiveChunk(data);
            else Errors.Add("Unframed data outside a job: " + Convert.ToHexString(data));
        }
        return Task.CompletedTask;
    }

    public async Task<byte[]> ReadAvailableAsync(int timeoutMs, CancellationToken ct = default)
    {
        var until = _clock.ElapsedMilliseconds + timeoutMs;
        while (true)
        {
            lock (_gate)
            {
                Tick();
                if (_output.Count > 0 && !Silent)
                {
                    int count = MaxReadBytes > 0 ? Math.Min(MaxReadBytes, _output.Count) : _output.Count;
                    var data = _output.GetRange(0, count).ToArray();
                    _output.RemoveRange(0, count);
                    return data;
                }
            }
            var left = until - _clock.ElapsedMilliseconds;
            if (left <= 0) return [];
            await Task.Delay((int)Math.Min(5, left), ct);
        }
    }

    public void Dispose() => IsConnected = false;

    private static bool TryReadFrame(byte[] data, out byte cmd, out byte[] payload)
    {
        (cmd, payload) = (0, []);
        if (data.Length < CutterCommand.Overhead || data[0] != CmdConstants.SendHeader1 || data[1] != CmdConstants.SendHeader2) return false;
        int length = data[5];
        if (data.Length != CutterCommand.Overhead + length || ReplyFrame.Checksum(data.AsSpan(2, 4 + length)) != data[^1]) return false;
        (cmd, payload) = (data[4], data.AsSpan(6, length).ToArray());
        return true;
    }

    private void Handle(byte cmd, byte[] payload)
    {
        switch (cmd)
        {
            case CmdConstants.CommandFile:
                if (_job == null) Errors.Add("CommandFile outside a job.");
                else ReceiveChunk(payload);
                return; // sent without waiting for a reply
            case CmdConstants.SetStatus:
                var code = Encoding.ASCII.GetString(payload);
                StatusWrites.Add(code);
                Reply(cmd, []);
                if (code != "PR") ToggleJob();
                return;
            case CmdConstants.CommandRandom:
                _random = (byte)Random.Shared.Next(1, 256);
                Reply(cmd, [_random]);
                return;
            case CmdConstants.SetLedOpen or CmdConstants.TestCut or CmdConstants.Shutdown or CmdConstants.Reboot
                or CmdConstants.InitBt or CmdConstants.ResetBt:
                Reply(cmd, []);
                return;
        }
        if (_registers.TryGetValue(cmd, out var value))
            Reply(cmd, value);
        else if (_registers.ContainsKey((byte)(cmd - 1)))
        {
            _registers[(byte)(cmd - 1)] = payload; // a Set register sits right after its Read register
            Reply(cmd, []);
        }
        else
            Reply(cmd, [], result: 0xEE);
    }

    /// <summary>The status write that comes when no job runs starts one; the next one ends it.</summary>
    private void ToggleJob()
    {
        if (_job == null)
        {
            (_job, _expectedPacket, _chunksInBuffer, _bufferFullAt, _completeSent) = (new List<byte>(), 1, 0, -1, false);
            _random = (byte)Random.Shared.Next(1, 256);
            Reply(CmdConstants.CommandRandom, [_random]);
            return;
        }
        Jobs.Add(_job.ToArray());
        _job = null;
    }

    private void ReceiveChunk(byte[] chunk)
    {
        if (chunk.Length < 4)
        {
            Errors.Add("Chunk shorter than its header.");
            return;
        }
        int packet = (chunk[0] << 16) | (chunk[1] << 8) | chunk[2];
        if (packet != _expectedPacket) Errors.Add($"Packet {packet} where {_expectedPacket} was due.");
        _expectedPacket = packet + 1;
        _job!.AddRange(RandomCalculate.Apply(chunk[3..], _random));
        _lastChunkAt = _clock.ElapsedMilliseconds;
        if (++_chunksInBuffer >= BufferChunks && _bufferFullAt < 0)
        {
            _bufferFullAt = _lastChunkAt;
            BufferFullCount++;
            _output.AddRange([PacketParser.BufferFullSignal, 0, 0, 0]);
        }
    }

    private void Tick()
    {
        var now = _clock.ElapsedMilliseconds;
        if (_bufferFullAt >= 0 && now - _bufferFullAt >= DrainMs)
        {
            // The idle time that completes a job counts from when the buffer could take data again.
            (_bufferFullAt, _chunksInBuffer, _lastChunkAt) = (-1, 0, now);
            _output.AddRange([PacketParser.BufferAvailableSignal, 0, 0, (byte)BufferChunks]);
        }
        if (_job is { Count: > 0 } && _bufferFullAt < 0 && !_completeSent && now - _lastChunkAt >= CompleteAfterIdleMs)
        {
            _completeSent = true;
            _output.AddRange([PacketParser.CutCompleteSignal, 0, 0, 0]);
        }
    }

    /// <summary>Queues a reply frame: SendHeader1 SendHeader2 cmd result len payload[len] checksum.</summary>
    private void Reply(byte cmd, byte[] payload, byte result = CmdConstants.ResultSuccess)
    {
        var frame = new byte[ReplyFrame.Overhead + payload.Length];
        frame[0] = CmdConstants.SendHeader1;
        frame[1] = CmdConstants.SendHeader2;
        frame[2] = cmd;
        frame[3] = result;
        frame[4] = (byte)payload.Length;
        payload.CopyTo(frame, 5);
        frame[^1] = ReplyFrame.Checksum(frame.AsSpan(2, 3 + payload.Length));
        if (CorruptReplies) frame[^1] ^= 0xFF;
        _output.AddRange(frame);
    }
}
