/*
 * Exercises the cutter SDK against SimulatedCutter. Most tests connect a CutterClient to a
 * simulated device, drive register reads and writes, a cut start and end, or a whole PltSender
 * job. They then check both the returned values and what the simulator recorded: jobs, status
 * writes, errors and buffer-full events. Settings on SimulatedCutter such as MaxReadBytes,
 * BufferChunks, CompleteAfterIdleMs, Silent and CorruptReplies shape the wire behaviour each case
 * needs. LateFirstRead wraps a transport to delay one reply, and a few tests cover pure helpers:
 * packet splitting, phone-tool export and MAC address forms.
 */
using System.Text;
using AlviNia.Cutter;
using AlviNia.Sdk;
using AlviNia.Sdk.Commands;
using AlviNia.Sdk.PhoneTool;
using AlviNia.Sdk.Protocol;
using AlviNia.Sdk.Transport;

namespace Backend.Tests;

/// <summary>The SDK's jobs through CutterClient and PltSender on the cutter stand-in.</summary>
public class AlviNiaSdkTests
{
    /// <summary>
    /// Builds a default simulator when none is given and returns it with the connected client, so a
    /// test can inspect what the device recorded; readTimeoutMs goes to the client, letting the
    /// silent-device test shrink it so retries stay short.
    /// </summary>
    private static async Task<(SimulatedCutter Cutter, CutterClient Client)> Connect(SimulatedCutter? cutter = null, int readTimeoutMs = 1500)
    {
        cutter ??= new SimulatedCutter();
        var client = new CutterClient(cutter, readTimeoutMs);
        await client.ConnectAsync();
        return (cutter, client);
    }

    /// <summary>
    /// An HPGL job that outlines a 4000 by 2000 rectangle from the origin and back; the send tests
    /// expect the simulator to reassemble exactly these bytes.
    /// </summary>
    private static readonly byte[] Plt = Encoding.ASCII.GetBytes("IN;PU0,0;PD4000,0;PD4000,2000;PD0,2000;PD0,0;PU0,0;");

    [Fact]
    public async Task DeviceSnapshot_ReadsEveryRegister()
    {
        // The trailing space in the software version is expected to be trimmed, and the four id
        // bytes to come back as upper-case hex.
        var (_, client) = await Connect(new SimulatedCutter([0x01, 0x02, 0xBE, 0xEF], "SW 2.1 ", "HW 3"));
        var info = await client.ReadDeviceInfoAsync();
        Assert.Equal(("0102BEEF", "CBEEF", "SW 2.1", "HW 3"), (info.DeviceIdHex, info.BluetoothNumber, info.SoftVersion, info.HardwareVersion));
        // These are the values a fresh simulator is expected to report; later tests rely on the
        // same speed 300 and pressure 120.
        Assert.Equal((300, 120, 1000, 1), (info.Speed, info.Pressure, info.ScaleX, info.Light));
    }

    [Fact]
    public async Task Registers_WrittenValuesReadBackBigEndian()
    {
        var (_, client) = await Connect();
        // A negative pressure checks that the 16-bit value keeps its sign through the write and
        // the read back; the auto-pager flag set to true reads back as byte 1.
        await client.SetPressureAsync(-2);
        await client.SetAutoPagerAsync(true);
        Assert.Equal(-2, await client.ReadInt16Async(new ReadPressure()));
        Assert.Equal(1, await client.ReadByteAsync(new ReadAutoPager()));
    }

    [Fact]
    public async Task CutStart_PushesTheRandomKeptInTheTail()
    {
        var (cutter, client) = await Connect(new SimulatedCutter { MaxReadBytes = 10 });
        // The reply and the first bytes of the 0x82 push come in one read; the rest in the next.
        Assert.Equal(CmdConstants.SetStatus, (await client.CutStartAsync()).Cmd);
        // ReadAvailableAsync picks up the rest of the push, and the random it carries must match
        // the one the simulator last generated.
        Assert.True(PacketParser.TryExtractCommandRandom(await client.ReadAvailableAsync(100), out var pushed));
        Assert.Equal(cutter.LastRandom, pushed);
        await client.CutEndAsync();
        // The start and the end of the cut are expected to write the status codes CS and then DS.
        Assert.Equal(["CS", "DS"], cutter.StatusWrites);

        // Reading the random register afterwards gives the same value, so the push and the
        // register agree.
        Assert.Equal(await client.ReadRandomAsync(), cutter.LastRandom);
    }

    [Fact]
    public async Task PltSender_ScramblesWithThePushedRandomHonoursFdFcAndEndsOnFe()
    {
        // A buffer of two chunks fills during this three-chunk job, so the sender must meet at
        // least one buffer-full reply before it can send the rest.
        var (cutter, client) = await Connect(new SimulatedCutter { BufferChunks = 2 });
        var sources = new List<string>();
        var sent = new List<(int sent, int total)>();
        await new PltSender(client).SendAsync(Plt, new PltSender.Options
        {
            OnRandomSource = sources.Add,
            Progress = new SyncProgress(sent.Add),
        });

        Assert.Equal(Plt, cutter.Jobs.Single());
        Assert.Empty(cutter.Errors);
        Assert.True(cutter.BufferFullCount >= 1);
        Assert.Contains(sources, s => s.StartsWith("push 0x82"));
        Assert.Contains(sources, s => s.Contains("(FD)"));
        Assert.Contains(sources, s => s.Contains("available (FC"));
        Assert.Contains(sources, s => s.Contains("FE000000"));
        // The last progress report is (3, 3): all three chunks sent.
        Assert.Equal((3, 3), sent[^1]);
        // Unlike the bare start and end pair above, a full send is expected to leave DS and then
        // CS in the status log.
        Assert.Equal(["DS", "CS"], cutter.StatusWrites);
    }

    [Fact]
    public async Task PltSender_FramedChunksReachTheCutterToo()
    {
        var (cutter, client) = await Connect();
        // The framed command-file wire format must deliver the same bytes to the cutter as the
        // default format.
        await new PltSender(client).SendAsync(Plt, new PltSender.Options
            { ChunkWire = PltSender.ChunkWireFormat.FramedCommandFile });
        Assert.Equal(Plt, cutter.Jobs.Single());
    }

    [Fact]
    public void SplitWithHeader_NumbersPacketsFromOneWithAShortLast()
    {
        // 40 bytes at 17 per packet give payloads of 17, 17 and 6, and each packet gains three
        // header bytes, hence lengths 20, 20 and 9. The third header ends in its number 3, and its
        // data starts at input byte 34 (2 × 17); the first is numbered 1 and starts at byte 0.
        var chunks = PltSender.SplitWithHeader(Enumerable.Range(0, 40).Select(i => (byte)i).ToArray(), 17);
        Assert.Equal([20, 20, 9], chunks.Select(c => c.Length));
        Assert.Equal([0, 0, 3, 34], chunks[2][..4]);
        Assert.Equal([0, 0, 1, 0], chunks[0][..4]);
        Assert.Empty(PltSender.SplitWithHeader([], 17));
    }

    [Fact]
    public async Task PltSender_SendsTheCutEndAfterAFailureAndRefusesAnEmptyBuffer()
    {
        // The simulator waits a minute of idle time before reporting completion, far beyond the
        // 300 ms MaxCutWaitMs, so the send times out; the status log shows the cut was still
        // ended.
        var (cutter, client) = await Connect(new SimulatedCutter { CompleteAfterIdleMs = 60_000 });
        await Assert.ThrowsAsync<TimeoutException>(() => new PltSender(client).SendAsync(Plt, new PltSender.Options { MaxCutWaitMs = 300 }));
        Assert.Equal(["DS", "CS"], cutter.StatusWrites);

        // An empty job is rejected before anything reaches the cutter, so the status log still
        // holds only the two earlier writes.
        await Assert.ThrowsAsync<ArgumentException>(() => new PltSender(client).SendAsync(Array.Empty<byte>()));
        Assert.Equal(2, cutter.StatusWrites.Count);

        // A cancelled job still ends the cut.
        (cutter, client) = await Connect(new SimulatedCutter { CompleteAfterIdleMs = 60_000 });
        // The fresh simulator starts with an empty status log; the token fires after 300 ms while
        // the cut is still waiting, and ThrowsAnyAsync also accepts TaskCanceledException, a
        // subclass.
        using var cancel = new CancellationTokenSource(300);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new PltSender(client).SendAsync(Plt, ct: cancel.Token));
        Assert.Equal(["DS", "CS"], cutter.StatusWrites);
    }

    [Fact]
    public async Task CutterClient_SilentDeviceIsRetriedThenProtocolException()
    {
        // With a 20 ms read timeout and a silent device, both attempts time out quickly, and the
        // message is expected to give the attempt count as 2/2.
        var (_, client) = await Connect(new SimulatedCutter { Silent = true }, readTimeoutMs: 20);
        var error = await Assert.ThrowsAsync<ProtocolException>(() => client.SendAsync(new ReadSpeed(), retries: 2));
        Assert.Contains("2/2", error.Message);

        // The first attempt's reply comes late, with the retry's; neither is taken by the next command.
        client = new CutterClient(new LateFirstRead(new SimulatedCutter()));
        await client.ConnectAsync();
        // If the late reply to the speed read were left waiting, the pressure read would return
        // 300 instead of 120.
        Assert.Equal(300, await client.ReadInt16Async(new ReadSpeed()));
        Assert.Equal(120, await client.ReadInt16Async(new ReadPressure()));
    }

    [Fact]
    public async Task CutterClient_InvalidReplyIsRejected()
    {
        // With retries: 1, the single corrupted reply ends in a ProtocolException whose message
        // holds the checksum phrase.
        var (_, client) = await Connect(new SimulatedCutter { CorruptReplies = true });
        var error = await Assert.ThrowsAsync<ProtocolException>(() => client.SendAsync(new ReadSpeed(), retries: 1));
        Assert.Contains("контрольная сумма", error.Message);
    }

    [Fact]
    public void PhoneToolExport_CutsTheDeepestNestedContourFirst()
    {
        // Three squares of side 1000, 800 and 300, each inside the one before, giving nesting
        // depths 1 to 3.
        const string plt = "IN;SP1;" +
            "PU0,0;PD1000,0,1000,1000,0,1000,0,0;" +
            "PU100,100;PD900,100,900,900,100,900,100,100;" +
            "PU300,300;PD600,300,600,600,300,600,300,300;";
        // In the expected output every input coordinate is shifted by 120 on both axes, so the
        // inner square's corner at 300,300 appears at 420,420.
        var output = PhoneToolExportData.Export(plt, 0.5f, 0.25f, 1f, new PhoneToolExportOptions());

        Assert.StartsWith("IN;SP1;", output);
        Assert.EndsWith("!PG;", output);
        // After the contour of the last path, the inner square (depth 3) is cut first; the middle one
        // then starts at its corner nearest where the inner one ended.
        int inner = output.IndexOf("PU420,420;PD440,420;"), middle = output.IndexOf("PU220,220;"), outer = output.LastIndexOf("PU120,120;");
        Assert.True(0 < inner && inner < middle && middle < outer, output);
        Assert.Contains("PD430,420;PU430,420;", output);
        // Input with no drawing commands exports as an empty string, without even the header.
        Assert.Equal(string.Empty, PhoneToolExportData.Export("IN;", 0.5f, 0.25f, 1f, new PhoneToolExportOptions()));

        // One shape inside an outline is cut first, the other way round, and its close follows that way.
        output = PhoneToolExportData.Export("IN;PU0,0;PD1000,0,1000,1000,0,1000,0,0;PU300,300;PD600,300,600,600,300,600,300,300;", 0.5f, 0.25f, 1f, new PhoneToolExportOptions());
        Assert.Contains("PU420,420;PD420,440;PD420,420;PD420,720;PD720,720;PD720,420;PD420,420;PD420,430;PU420,430;PU120,120;", output);
        Assert.EndsWith("PD120,1120;PD120,120;PD130,120;PU130,120;!PG;", output);
        // The last contour stops at its vertices, steps from each, and comes to each edge's end.
        Assert.StartsWith("IN;PU120,120;PD120,120;PD200,120;PD280,120;PD300,120;PD320,120;PU120,120;",
            PhoneToolExportData.Export("IN;PU0,0;PD200,0;", 0.5f, 0.25f, 1f, new PhoneToolExportOptions()));
        // With a second edge, the stepping restarts at the corner: input 50,0 becomes 170,120, and
        // the vertical edge is stepped from there up to 170,320.
        Assert.StartsWith("IN;PU120,120;PD120,120;PD170,120;PD170,200;PD170,280;PD170,300;PD170,320;PU120,120;",
            PhoneToolExportData.Export("IN;PU0,0;PD50,0;PD50,200;", 0.5f, 0.25f, 1f, new PhoneToolExportOptions()));
    }

    [Fact]
    public void BluetoothMacAddress_CanonicalFormsAndError()
    {
        // All the separator kinds shown are stripped, and the hex is upper-cased.
        Assert.Equal("AABBCCDDEEFF", BluetoothMacAddress.NormalizeHex("aa:bb-cc.dd ee_ff"));
        Assert.Equal("AA:BB:CC:DD:EE:FF", BluetoothMacAddress.ToCanonicalString("aabbccddeeff"));
        // Eleven hex digits are refused with a FormatException that cites the count 11; blank
        // input gives an ArgumentException instead.
        Assert.Contains("11", Assert.Throws<FormatException>(() => BluetoothMacAddress.NormalizeHex("AA:BB:CC:DD:EE:F")).Message);
        Assert.Throws<ArgumentException>(() => BluetoothMacAddress.NormalizeHex(" "));
    }

    /// <summary>A link whose first read comes back empty, so that reply arrives with the next one.</summary>
    private sealed class LateFirstRead(ICutterTransport link) : ICutterTransport
    {
        /// <summary>
        /// Only the first read is swallowed; since the wrapped link is not read then, its bytes
        /// stay there and come back with the next read.
        /// </summary>
        private bool _first = true;
        public bool IsConnected => link.IsConnected;
        public Task ConnectAsync(CancellationToken ct = default) => link.ConnectAsync(ct);
        public Task DisconnectAsync() => link.DisconnectAsync();
        public Task WriteAsync(byte[] data, CancellationToken ct = default) => link.WriteAsync(data, ct);
        public Task<byte[]> ReadAvailableAsync(int timeoutMs, CancellationToken ct = default)
        {
            if (!_first) return link.ReadAvailableAsync(timeoutMs, ct);
            _first = false;
            return Task.FromResult(Array.Empty<byte>());
        }
        public void Dispose() => link.Dispose();
    }

    /// <summary>
    /// Progress&lt;T&gt; posts its callback through the captured synchronization context or the
    /// thread pool, so reports could land after SendAsync returns; calling the delegate inline
    /// makes the list complete when the assertions run.
    /// </summary>
    private sealed class SyncProgress(Action<(int sent, int total)> report) : IProgress<(int sent, int total)>
    {
        public void Report((int sent, int total) value) => report(value);
    }
}
