using System.Buffers;
using System.Diagnostics;
using System.Text;
using AlviNia.Sdk.Commands;
using AlviNia.Sdk.Protocol;

namespace AlviNia.Sdk;

/// <summary>
/// Высокоуровневая отправка «готовых байтов PLT» на плоттер.
/// </summary>
public sealed class PltSender
{
    /// <summary>Размер части payload по умолчанию (байт); последняя часть может быть короче.</summary>
    public const int ChunkSize = 17;

    /// <summary>Базовый интервал (мс); также используется для расчёта таймаута конца реза на байт.</summary>
    public const int IntervalMs = 12;

    private readonly CutterClient _client;

    public PltSender(CutterClient client)
    {
        _client = client;
    }

    public sealed class Options
    {
        /// <summary>Отправить Prepare перед командой начала реза.</summary>
        public bool SendPrepareBeforeCutStart { get; set; }

        /// <summary>Формат передачи чанков по проводу.</summary>
        public ChunkWireFormat ChunkWire { get; set; }

        /// <summary>Отправить команду начала реза (DS) перед данными.</summary>
        public bool SendCutStart { get; set; } = true;

        /// <summary>Отправить команду конца реза (CS) по завершении, в том числе после ошибки.</summary>
        public bool SendCutEnd { get; set; } = true;

        /// <summary>Сколько слушать плоттер после начала реза в ожидании push-байта random (мс).</summary>
        public int IdleWaitAfterStartMs { get; set; } = 2000;

        /// <summary>Размер части payload (байт).</summary>
        public int ChunkSize { get; set; } = PltSender.ChunkSize;

        /// <summary>Пауза между чанками (мс).</summary>
        public int IntervalMs { get; set; } = PltSender.IntervalMs;

        /// <summary>Интервал опроса RX при ожидании конца реза (мс).</summary>
        public int CompletionPollMs { get; set; } = 500;

        /// <summary>Ждать сигнала конца реза после отправки всех чанков.</summary>
        public bool WaitForCutComplete { get; set; } = true;

        /// <summary>Учитывать сигналы плоттера «буфер заполнен» (FD) / «буфер свободен» (FC) между чанками.</summary>
        public bool RespectPlotterFlowControl { get; set; } = true;

        /// <summary>Максимальное ожидание FC после FD (мс).</summary>
        public int BufferAvailableMaxWaitMs { get; set; } = 120000;

        /// <summary>
        /// Если push не пришёл, запросить random у плоттера (ReadRandom).
        /// </summary>
        public bool TryReadRandomPoll { get; set; }

        /// <summary>
        /// Если random неизвестен — всё равно XOR ключом <see cref="ScrambleFallbackKey"/>.
        /// </summary>
        public bool ApplyScrambleWhenRandomUnknown { get; set; }

        /// <summary>Ключ scramble, если random не получен.</summary>
        public byte ScrambleFallbackKey { get; set; }

        /// <summary>
        /// Отправить PLT как есть, без XOR.
        /// </summary>
        public bool SkipRandomObfuscation { get; set; }

        /// <summary>
        /// Фиксированный XOR-ключ для всех чанков (без ожидания push и опроса).
        /// </summary>
        public byte? FixedRandomXor { get; set; }

        /// <summary>Максимальное ожидание конца реза после всех чанков (мс); 0 — по размеру данных.</summary>
        public int MaxCutWaitMs { get; set; }

        /// <summary>Чтение RX между чанками (мс). Если <c>0</c> — не меньше 50 мс и не меньше IntervalMs.</summary>
        public int ChunkRxPollMs { get; set; }

        /// <summary>Уведомление: все чанки отправлены, начинается ожидание конца реза. Можно обновить UI «切割中…».</summary>
        public Action? OnCuttingStarted { get; set; }

        /// <summary>Прогресс (sent, total).</summary>
        public IProgress<(int sent, int total)>? Progress { get; set; }

        /// <summary>Сырые данные, прочитанные из RX.</summary>
        public Action<byte[]>? OnIdleData { get; set; }

        /// <summary>Диагностические сообщения: источник random и состояние плоттера.</summary>
        public Action<string>? OnRandomSource { get; set; }
    }

    public async Task SendAsync(byte[] encodedPltBytes,
                                Options? options = null,
                                CancellationToken ct = default)
    {
        // The empty check runs before any command is sent. Invalid input therefore reaches the
        // plotter neither as a start nor as an end command.
        if (encodedPltBytes is null or { Length: 0 })
            throw new ArgumentException("Пустой PLT-буфер", nameof(encodedPltBytes));

        // With null, the defaults apply: start and end commands are sent, the sender waits for the
        // push window and then falls back to plaintext.
        options ??= new Options();

        try
        {
            if (options.SendPrepareBeforeCutStart)
            {
                await _client.SendAsync(WriteDeviceStatus.Prepare(), ct: ct).ConfigureAwait(false);
            }

            if (options.SendCutStart)
            {
                await _client.SendAsync(WriteDeviceStatus.DS(), ct: ct).ConfigureAwait(false);
            }

            byte[] workload;
            if (options.SkipRandomObfuscation)
            {
                options.OnRandomSource?.Invoke("plaintext (SkipRandomObfuscation)");
                workload = encodedPltBytes;
            }
            else if (options.FixedRandomXor is { } fixedKey)
            {
                options.OnRandomSource?.Invoke($"FixedRandomXor 0x{fixedKey:X2}");
                workload = RandomCalculate.Apply(encodedPltBytes, fixedKey);
            }
            else
            {
                // The random byte is acquired after DS. The push is expected only after the cut
                // start, so turning SendCutStart off may leave no push to receive.
                var (random, applyScramble) = await AcquireRandomHandlingAsync(options, ct)
                    .ConfigureAwait(false);
                workload = applyScramble
                    ? RandomCalculate.Apply(encodedPltBytes, random)
                    : encodedPltBytes;
            }

            var chunks = SplitWithHeader(workload, options.ChunkSize);

            var rxDuringTransfer = new List<byte>(64);
            var cutCompleted = await SendChunksAsync(chunks, rxDuringTransfer, options, ct).ConfigureAwait(false);

            if (options.WaitForCutComplete)
            {
                options.OnCuttingStarted?.Invoke(); // 切割中
                // If FE was already seen during the transfer, the completion wait is skipped.
                // OnCuttingStarted is still invoked.
                if (!cutCompleted)
                {
                    // The timeout is sized from the unscrambled input length. The 3-byte packet
                    // headers are not counted.
                    await WaitForCutCompleteAsync(encodedPltBytes.Length, options, rxDuringTransfer, ct)
                        .ConfigureAwait(false);
                }
            }
            else
            {
                // Без ожидания конца реза — только кратко дочитать RX.
                var tail = await _client.ReadAvailableAsync(3000, ct).ConfigureAwait(false);
                if (tail.Length > 0)
                    options.OnIdleData?.Invoke(tail);
            }
        }
        finally
        {
            if (options.SendCutEnd)
            {
                try
                {
                    // CS goes out even when the caller cancelled, so the plotter leaves the cutting
                    // state. Errors while sending CS are swallowed so they do not hide the original
                    // exception from the try block.
                    await _client.SendAsync(WriteDeviceStatus.CS(), ct: CancellationToken.None).ConfigureAwait(false);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>Удобный вход, если строка = символы, готовые к отправке (ASCII).</summary>
    public Task SendAsync(string encodedPlt, Options? options = null, CancellationToken ct = default) =>
        SendAsync(Encoding.ASCII.GetBytes(encodedPlt), options, ct);

    /// <summary>
    /// Каждой части (≤ chunkSize байт) предкладывается 3-байтный заголовок
    /// с номером пакета (big-endian, начиная с 1).
    /// </summary>
    public static List<byte[]> SplitWithHeader(byte[] data, int chunkSize)
    {
        var result = new List<byte[]>();
        if (data.Length == 0)
            return result;

        // Ceiling division, so a short tail gets its own packet. With 40 bytes and chunkSize 17
        // this gives 3 packets: 17, 17 and 6 bytes. A chunkSize of zero or less is not guarded and
        // fails here or in the copy.
        int packetNum = data.Length % chunkSize == 0 ? data.Length / chunkSize : data.Length / chunkSize + 1;

        for (int i = 0; i < packetNum; i++)
        {
            bool last = i == packetNum - 1;
            int partLen = last
                ? (data.Length % chunkSize == 0
                    ? chunkSize
                    : data.Length % chunkSize)
                : chunkSize;

            var packet = new byte[3 + partLen];
            // The last packet takes packetNum as its number, which equals i + 1 anyway, so the
            // numbers always run 1..packetNum. With 3 bytes of header the count stays correct only
            // up to 16777215 packets.
            var seq = last ? packetNum : i + 1;
            packet[0] = (byte)((seq >> 16) & 0xff);
            packet[1] = (byte)((seq >> 8) & 0xff);
            packet[2] = (byte)(seq & 0xff);
            // The source offset assumes every earlier packet was exactly chunkSize bytes long.
            // Only the last one can be shorter.
            Buffer.BlockCopy(data, i * chunkSize, packet, 3, partLen);
            result.Add(packet);
        }

        return result;
    }

    /// <summary>Отправка чанков с паузой и опросом RX между ними; true — плоттер сообщил о конце реза.</summary>
    private async Task<bool> SendChunksAsync(IReadOnlyList<byte[]> chunks,
                                             List<byte> rxAcc,
                                             Options options,
                                             CancellationToken ct)
    {
        int total = chunks.Count;
        bool waitingForBufferAvailable = false;
        for (int i = 0; i < total; i++)
        {
            ct.ThrowIfCancellationRequested();

            // A pause seen after the previous chunk blocks until FC arrives, FE arrives, or the
            // wait times out.
            if (options.RespectPlotterFlowControl && waitingForBufferAvailable)
            {
                var resumed = await WaitForPlotterBufferAvailableAsync(rxAcc, options, ct).ConfigureAwait(false);
                if (resumed == ChunkTransferRxKind.CutComplete)
                    return true;
                waitingForBufferAvailable = false;
            }

            if (options.ChunkWire == ChunkWireFormat.FramedCommandFile)
            {
                await _client.SendNoReplyAsync(new WriteCommandFileChunk(chunks[i]), ct).ConfigureAwait(false);
            }
            else
            {
                await _client.SendRawAsync(chunks[i], ct).ConfigureAwait(false);
            }

            options.Progress?.Report((i + 1, total));

            // After the last chunk there is neither a delay nor a poll. Without flow control,
            // chunks keep the IntervalMs pause but RX is not polled between them.
            if (i < total - 1)
            {
                await Task.Delay(options.IntervalMs, ct).ConfigureAwait(false);
                if (!options.RespectPlotterFlowControl)
                    continue;

                // When ChunkRxPollMs is 0, the poll lasts max(50, IntervalMs), for example 50 ms
                // with the default of 12.
                int pollMs = options.ChunkRxPollMs > 0
                    ? options.ChunkRxPollMs
                    : Math.Max(50, options.IntervalMs);

                var flow = await PollChunkTransferRxAsync(rxAcc, options, pollMs, ct)
                    .ConfigureAwait(false);
                if (flow == ChunkTransferRxKind.CutComplete)
                    return true;
                if (flow == ChunkTransferRxKind.BufferFullPause)
                    waitingForBufferAvailable = true;
            }
        }

        // An FD received after the second-to-last chunk is honoured here, before the
        // cut-completion wait begins.
        if (options.RespectPlotterFlowControl && waitingForBufferAvailable)
        {
            var resumed = await WaitForPlotterBufferAvailableAsync(rxAcc, options, ct).ConfigureAwait(false);
            if (resumed == ChunkTransferRxKind.CutComplete)
                return true;
        }

        return false;
    }

    private async Task<ChunkTransferRxKind> PollChunkTransferRxAsync(List<byte> rxAcc,
                                                                     Options options,
                                                                     int pollMs,
                                                                     CancellationToken ct)
    {
        var fresh = await _client.ReadAvailableAsync(pollMs, ct).ConfigureAwait(false);
        if (fresh.Length > 0)
        {
            rxAcc.AddRange(fresh);
            options.OnIdleData?.Invoke(fresh);
        }

        return ProcessChunkTransferRx(rxAcc, options);
    }

    private static ChunkTransferRxKind ProcessChunkTransferRx(List<byte> rxAcc, Options options, bool bufferFull = false)
    {
        // FE is checked both before and after the FD/FC frames are consumed. A completion that
        // sits behind flow-control frames in the buffer is still seen on the same pass.
        if (PacketParser.TryConsumeFeCutComplete(rxAcc))
        {
            LogFeCutCompleteDuringTransfer(options);
            return ChunkTransferRxKind.CutComplete;
        }

        // FD and FC are drained in this order, so an FC that follows an FD in the same read clears
        // the pause. An FD that arrives after an FC in the same read is also cleared, because all
        // FD frames are consumed first.
        while (PacketParser.TryConsumeBufferFull(rxAcc))
        {
            options.OnRandomSource?.Invoke("plotter buffer full (FD)");
            bufferFull = true;
        }

        while (PacketParser.TryConsumeBufferAvailable(rxAcc, out var frame))
        {
            options.OnRandomSource?.Invoke("plotter buffer available (" + Convert.ToHexString(frame) + ")");
            bufferFull = false;
        }

        if (PacketParser.TryConsumeFeCutComplete(rxAcc))
        {
            LogFeCutCompleteDuringTransfer(options);
            return ChunkTransferRxKind.CutComplete;
        }

        // A half-received FC frame still counts as a pause. The sender then waits for the rest of
        // it instead of sending the next chunk.
        if (!bufferFull && !PacketParser.HasPartialBufferAvailableFrame(rxAcc))
            return ChunkTransferRxKind.Continue;

        return ChunkTransferRxKind.BufferFullPause;
    }

    private static void LogFeCutCompleteDuringTransfer(Options options) =>
        options.OnRandomSource?.Invoke("cut complete during chunk transfer (FE) — stop sending PLT");

    private async Task<ChunkTransferRxKind> WaitForPlotterBufferAvailableAsync(List<byte> rxAcc,
                                                                               Options options,
                                                                               CancellationToken ct)
    {
        // Zero or a negative value falls back to 120000 ms instead of timing out at once.
        int maxMs = options.BufferAvailableMaxWaitMs > 0 ? options.BufferAvailableMaxWaitMs : 120_000;

        // The accumulated RX is checked before any read. An FC that is already buffered resumes
        // sending without waiting; until an FC comes, the pause holds.
        var state = ProcessChunkTransferRx(rxAcc, options, bufferFull: true);
        if (state == ChunkTransferRxKind.CutComplete)
            return ChunkTransferRxKind.CutComplete;
        if (state == ChunkTransferRxKind.Continue)
            return ChunkTransferRxKind.Continue;

        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < maxMs)
        {
            ct.ThrowIfCancellationRequested();

            // Reads are done in slices of at most 250 ms so that cancellation is checked often.
            // The last slice is trimmed so the total wait never exceeds maxMs.
            int slice = (int)Math.Min(250L, maxMs - sw.ElapsedMilliseconds);
            if (slice <= 0) break;

            var fresh = await _client.ReadAvailableAsync(slice, ct).ConfigureAwait(false);
            if (fresh.Length > 0)
            {
                rxAcc.AddRange(fresh);
                options.OnIdleData?.Invoke(fresh);
            }

            state = ProcessChunkTransferRx(rxAcc, options, bufferFull: true);
            if (state == ChunkTransferRxKind.CutComplete)
                return ChunkTransferRxKind.CutComplete;
            if (state == ChunkTransferRxKind.Continue)
                return ChunkTransferRxKind.Continue;
        }

        throw new TimeoutException(
            $"Таймаут ожидания FC после FD ({maxMs} мс). " +
            "Увеличь PltSender.Options.BufferAvailableMaxWaitMs.");
    }

    private async Task WaitForCutCompleteAsync(int payloadBytes,
                                               Options options,
                                               List<byte> initialRx,
                                               CancellationToken ct)
    {
        // По умолчанию: 120 с + IntervalMs на байт, в пределах 3…10 мин.
        int maxMs = options.MaxCutWaitMs > 0
            ? options.MaxCutWaitMs
            : Math.Clamp(120_000 + payloadBytes * IntervalMs, 180_000, 600_000);
        // Bytes read during chunk transfer are carried over. A completion frame that arrived with
        // the last chunk is not lost.
        var acc = new List<byte>(Math.Max(256, initialRx.Count));
        if (initialRx.Count > 0)
            acc.AddRange(initialRx);

        if (TryCompleteFromRx(acc, options))
            return;

        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < maxMs)
        {
            ct.ThrowIfCancellationRequested();

            // CompletionPollMs of zero or less gives a slice of 0 or less. The loop then ends at
            // once and the method throws a timeout.
            int slice = (int)Math.Min(options.CompletionPollMs, maxMs - sw.ElapsedMilliseconds);
            if (slice <= 0) break;

            var fresh = await _client.ReadAvailableAsync(slice, ct).ConfigureAwait(false);
            // An empty read does not re-run the parser, because nothing new can match.
            if (fresh.Length == 0) continue;

            acc.AddRange(fresh);
            options.OnIdleData?.Invoke(fresh);

            if (TryCompleteFromRx(acc, options))
                return;
        }

        throw new TimeoutException(
            $"Таймаут ожидания конца реза на плоттере ({maxMs} мс). " +
            "Увеличь PltSender.Options.MaxCutWaitMs.");
    }

    private static bool TryCompleteFromRx(List<byte> acc, Options options)
    {
        var data = acc.ToArray();

        if (PacketParser.TryFindCutComplete(data, out var reply))
        {
            options.OnRandomSource?.Invoke(
                $"cut complete: cmd=0x{reply.Cmd:X2} result={reply.Result}");
            return true;
        }

        if (PacketParser.TryFindFeCutComplete(data))
        {
            var note = PacketParser.ContainsFeCutCompletePair(data)
                ? "cut complete: FE000000FE000000 (切摸完成)"
                : "cut complete: FE000000 (切摸完成)";
            options.OnRandomSource?.Invoke(note);
            return true;
        }

        // With scrambling skipped, a late 0x82 push shows that the plotter sent its key after the
        // listening window closed. This is only reported and does not complete the cut.
        if (options.SkipRandomObfuscation &&
            PacketParser.TryExtractCommandRandom(data, out var lateRandom))
        {
            options.OnRandomSource?.Invoke(
                $"⚠ push 0x82 (0x{lateRandom:X2}) после чанков — увеличь IdleWaitAfterStartMs");
        }

        return false;
    }

    /// <summary>
    /// After cut-start, listen for up to IdleWaitAfterStartMs for a push carrying the random byte.
    /// If none arrives and TryReadRandomPoll is enabled, poll ReadRandom; otherwise fall back
    /// to ScrambleFallbackKey or plaintext depending on ApplyScrambleWhenRandomUnknown.
    /// </summary>
    private async Task<(byte random, bool applyScramble)> AcquireRandomHandlingAsync(Options options, CancellationToken ct)
    {
        var discovered = new List<byte>();
        if (options.IdleWaitAfterStartMs > 0)
        {
            var windowSw = Stopwatch.StartNew();
            while (windowSw.ElapsedMilliseconds < options.IdleWaitAfterStartMs)
            {
                ct.ThrowIfCancellationRequested();
                // The listening window is cut into slices of at most 250 ms. For example, with
                // 2000 ms and 1900 ms already gone, the last slice is 100 ms.
                int slice = Math.Min(250, options.IdleWaitAfterStartMs - (int)windowSw.ElapsedMilliseconds);
                if (slice <= 0) break;

                var data = await _client.ReadAvailableAsync(slice, ct).ConfigureAwait(false);
                if (data.Length == 0) continue;

                discovered.AddRange(data);
                // The whole buffer collected so far is parsed each time, so a push frame split
                // across several reads is still found.
                if (PacketParser.TryExtractCommandRandom(discovered.ToArray(), out var pushed))
                {
                    if (discovered.Count > 0)
                        options.OnIdleData?.Invoke(discovered.ToArray());
                    options.OnRandomSource?.Invoke($"push 0x82 (byte=0x{pushed:X2})");
                    return (pushed, true);
                }
            }

            // Received bytes that did not contain a push are still passed to OnIdleData once,
            // before falling back.
            if (discovered.Count > 0)
                options.OnIdleData?.Invoke(discovered.ToArray());
        }

        if (options.TryReadRandomPoll)
        {
            try
            {
                var random = await _client.ReadRandomAsync(ct).ConfigureAwait(false);
                options.OnRandomSource?.Invoke("poll ReadRandom");
                return (random, true);
            }
            catch (ProtocolException)
            {
                if (options.ApplyScrambleWhenRandomUnknown)
                {
                    options.OnRandomSource?.Invoke(
                        $"scramble fallback key=0x{options.ScrambleFallbackKey:X2} (ReadRandom failed)");
                    return (options.ScrambleFallbackKey, true);
                }

                options.OnRandomSource?.Invoke("plaintext (ReadRandom failed, no scramble fallback)");
                return (0, false);
            }
        }

        if (options.ApplyScrambleWhenRandomUnknown)
        {
            options.OnRandomSource?.Invoke(
                $"scramble fallback key=0x{options.ScrambleFallbackKey:X2} (no push, poll off)");
            return (options.ScrambleFallbackKey, true);
        }

        options.OnRandomSource?.Invoke("plaintext (no random byte; ApplyScrambleWhenRandomUnknown=false)");
        return (0, false);
    }

    private enum ChunkTransferRxKind
    {
        Continue = 0,
        BufferFullPause = 1,
        CutComplete = 2
    }

    public enum ChunkWireFormat
    {
        RawSplitWriter = 0,
        FramedCommandFile = 1
    }
}
