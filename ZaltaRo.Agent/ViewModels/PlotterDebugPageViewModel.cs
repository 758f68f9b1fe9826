/*
 * Backs a debug page for a Bluetooth-connected plotter. Each button command goes through
 * RunExclusiveAsync, which lets only one device operation run at a time and reports its progress
 * in StatusText. Every device exchange goes through SendCommandAsync, which opens a fresh session
 * to the saved device, sends one command, gathers the traced reply lines and closes the session.
 * PlotterProtocol then parses the reply into the bound display fields. Trace text, the last raw
 * reply and a timestamped debug console build up as strings the view can copy or clear, while a
 * timer started by Load reloads the tail of the newest log file.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using App.Resources;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZaltaRo.Agent.Services.Bluetooth;
using ZaltaRo.Agent.Services.Plotter;
using ZaltaRo.Contracts.Dtos;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace ZaltaRo.Agent.ViewModels;

public partial class PlotterDebugPageViewModel : ObservableObject, ILoadablePage
{
    private readonly IPlotterPrintService _plotterService;
    private readonly IBluetoothDeviceService _bluetoothDeviceService;
    /// <summary>
    /// A DispatcherTimer raises Tick on the UI thread, so the tick handler can set bound properties
    /// without marshalling.
    /// </summary>
    private readonly DispatcherTimer _refreshTimer;
    private readonly ObservableCollection<string> _operationLog = [];

    /// <summary>
    /// Only RunExclusiveAsync sets and clears this. While it is true, any further device command
    /// returns at once and does nothing.
    /// </summary>
    [ObservableProperty]
    private bool _isBusy;

    /// <summary>
    /// Read on every timer tick. When it is false the log stops reloading, but the timer itself
    /// keeps running.
    /// </summary>
    [ObservableProperty]
    private bool _autoRefreshLog = true;

    /// <summary>
    /// Most Read* methods put this default text back whenever a reply cannot be parsed.
    /// ReadVelocityForceCoreAsync is the exception: it keeps the previous values.
    /// </summary>
    [ObservableProperty]
    private string _version = StringTable.GetString272();

    [ObservableProperty]
    private string _velocity = StringTable.GetString272();

    [ObservableProperty]
    private string _force = StringTable.GetString272();

    [ObservableProperty]
    private string _homeDistance = StringTable.GetString272();

    [ObservableProperty]
    private string _feedingDistance = StringTable.GetString272();

    [ObservableProperty]
    private string _deviceId = StringTable.GetString272();

    [ObservableProperty]
    private string _user = StringTable.GetString272();

    [ObservableProperty]
    private string _reactionSettings = StringTable.GetString272();

    /// <summary>
    /// Free text from the user, parsed with int.TryParse only when the matching set command runs.
    /// The constructor replaces this initial value.
    /// </summary>
    [ObservableProperty]
    private string _setForceValue = StringTable.GetString160();

    [ObservableProperty]
    private string _setSpeedValue = StringTable.GetString160();

    [ObservableProperty]
    private string _rawCommand = StringTable.GetString160();

    [ObservableProperty]
    private string _traceText = StringTable.GetString160();

    /// <summary>
    /// SendCommandAsync writes this after each completed exchange, and SendRawCommandCoreAsync
    /// overwrites it with its own result.
    /// </summary>
    [ObservableProperty]
    private string _lastRawResponse = StringTable.GetString160();

    [ObservableProperty]
    private string _logText = StringTable.GetString160();

    [ObservableProperty]
    private string _operationLogText = StringTable.GetString160();

    /// <summary>
    /// Every AppendDebugConsole call adds a line here, and the text grows until ClearDebugConsole
    /// empties it.
    /// </summary>
    [ObservableProperty]
    private string _debugConsoleText = StringTable.GetString160();

    [ObservableProperty]
    private string _statusText = StringTable.GetString273();

    public PlotterDebugPageViewModel(IPlotterPrintService plotterService, IBluetoothDeviceService bluetoothDeviceService)
    {
        _plotterService = plotterService;
        _bluetoothDeviceService = bluetoothDeviceService;
        // Sets the log refresh interval to 1.5 seconds; reading the file itself happens off the UI
        // thread in RefreshLogAsync.
        _refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.5) };
        _refreshTimer.Tick += OnRefreshTimerTick;
        SetForceValue = StringTable.GetString274();
        SetSpeedValue = StringTable.GetString275();
        // The default raw command is the same text that ReadVersionCoreAsync sends.
        RawCommand = StringTable.GetString276();
    }

    public ObservableCollection<string> OperationLog => _operationLog;

    public void Load()
    {
        // Calling Load again while the timer is already running leaves the timer as it is.
        if (!_refreshTimer.IsEnabled)
        {
            _refreshTimer.Start();
        }
    }

    /// <summary>
    /// The CommunityToolkit generator turns each [RelayCommand] method into a command property,
    /// ReadVersionCommand here. These wrappers only pass a status label and the matching core
    /// method to RunExclusiveAsync.
    /// </summary>
    [RelayCommand]
    private async Task ReadVersionAsync()
    {
        await RunExclusiveAsync(StringTable.GetString466(), ReadVersionCoreAsync);
    }

    [RelayCommand]
    private async Task ReadVelocityForceAsync()
    {
        await RunExclusiveAsync(StringTable.GetString465(), ReadVelocityForceCoreAsync);
    }

    /// <summary>
    /// Runs three reads one after another inside a single busy period.
    /// </summary>
    [RelayCommand]
    private async Task ReadAllSettingsAsync()
    {
        await RunExclusiveAsync(StringTable.GetString460(), ReadAllSettingsCoreAsync);
    }

    [RelayCommand]
    private async Task ReadHomeDistanceAsync()
    {
        await RunExclusiveAsync(StringTable.GetString463(), ReadHomeDistanceCoreAsync);
    }

    [RelayCommand]
    private async Task ReadFeedingDistanceAsync()
    {
        await RunExclusiveAsync(StringTable.GetString462(), ReadFeedingDistanceCoreAsync);
    }

    [RelayCommand]
    private async Task ReadDeviceInfoAsync()
    {
        await RunExclusiveAsync(StringTable.GetString461(), ReadDeviceInfoCoreAsync);
    }

    [RelayCommand]
    private async Task ReadReactionAsync()
    {
        await RunExclusiveAsync(StringTable.GetString464(), ReadReactionCoreAsync);
    }

    [RelayCommand]
    private async Task SetForceAsync()
    {
        await RunExclusiveAsync(StringTable.GetString437(), SetForceCoreAsync);
    }

    [RelayCommand]
    private async Task SetSpeedAsync()
    {
        await RunExclusiveAsync(StringTable.GetString440(), SetSpeedCoreAsync);
    }

    [RelayCommand]
    private async Task SaveParametersAsync()
    {
        await RunExclusiveAsync(StringTable.GetString471(), SaveParametersCoreAsync);
    }

    [RelayCommand]
    private async Task TestCommandAsync()
    {
        await RunExclusiveAsync(StringTable.GetString473(), TestCommandCoreAsync);
    }

    [RelayCommand]
    private async Task SendRawCommandAsync()
    {
        await RunExclusiveAsync(StringTable.GetString472(), SendRawCommandCoreAsync);
    }

    /// <summary>
    /// This is not gated by IsBusy, so the log can refresh while a device command is running.
    /// </summary>
    [RelayCommand]
    private async Task RefreshLogAsync()
    {
        try
        {
            // The file is read on the thread pool. The await resumes on the UI context before
            // LogText is assigned.
            LogText = await Task.Run(ReadLatestLogTail);
        }
        catch (Exception ex)
        {
            // A failed read is shown in the log view itself instead of being passed on.
            LogText = StringTable.GetString467() + ex.Message;
        }
    }

    [RelayCommand]
    private void ClearOperationLog()
    {
        // The list and its joined text are separate, so both have to be cleared.
        OperationLog.Clear();
        OperationLogText = string.Empty;
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString278());
    }

    [RelayCommand]
    private void CopyOperationLog()
    {
        if (!string.IsNullOrWhiteSpace(OperationLogText))
        {
            // Clipboard.SetText is called only when there is visible text to copy.
            Clipboard.SetText(OperationLogText);
        }
    }

    [RelayCommand]
    private void CopyDebugConsole()
    {
        if (!string.IsNullOrWhiteSpace(DebugConsoleText))
        {
            Clipboard.SetText(DebugConsoleText);
        }
    }

    [RelayCommand]
    private void ClearDebugConsole()
    {
        DebugConsoleText = string.Empty;
    }

    [RelayCommand]
    private void CopyTrace()
    {
        if (!string.IsNullOrWhiteSpace(TraceText))
        {
            Clipboard.SetText(TraceText);
        }
    }

    [RelayCommand]
    private void ClearTrace()
    {
        TraceText = string.Empty;
    }

    [RelayCommand]
    private void CopyRawResponse()
    {
        if (!string.IsNullOrWhiteSpace(LastRawResponse))
        {
            Clipboard.SetText(LastRawResponse);
        }
    }

    /// <summary>
    /// An async void event handler. Failures while reading the log are caught inside
    /// RefreshLogAsync.
    /// </summary>
    private async void OnRefreshTimerTick(object sender, EventArgs e)
    {
        if (AutoRefreshLog)
        {
            await RefreshLogAsync();
        }
    }

    /// <summary>
    /// The receive wait ends as soon as the collected text contains the expected marker, compared
    /// case-insensitively.
    /// </summary>
    private async Task ReadVersionCoreAsync()
    {
        (bool succeeded, string responseText) reply = await SendCommandAsync(StringTable.GetString276(), o => o.Contains(StringTable.GetString442(), StringComparison.OrdinalIgnoreCase));
        // If the reply holds no parsable value, Version falls back to the default text.
        Version = PlotterProtocol.ParseColonValue(reply.responseText, StringTable.GetString424()) ?? StringTable.GetString272();
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString425() + Version);
    }

    /// <summary>
    /// Uses a longer 7 s receive timeout and a 400 ms settle delay. IsVelocityForceResponse decides
    /// when the reply is complete.
    /// </summary>
    private async Task ReadVelocityForceCoreAsync()
    {
        (bool succeeded, string responseText) reply = await SendCommandAsync(StringTable.GetString420(), IsVelocityForceResponse, 7000, 400);
        var settings = PlotterProtocol.ParseVelocityForce(reply.responseText);
        // When parsing fails, Velocity and Force keep whatever values they had before.
        if (settings.HasValue)
        {
            Velocity = settings.Value.Item1.ToString(CultureInfo.InvariantCulture);
            Force = settings.Value.Item2.ToString(CultureInfo.InvariantCulture);
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString421() + Velocity + StringTable.GetString422() + Force);
        }
        else
        {
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString423());
        }
    }

    /// <summary>
    /// Each read opens and closes its own session. If one of them throws, the later reads and the
    /// completion message are skipped, and RunExclusiveAsync reports the error.
    /// </summary>
    private async Task ReadAllSettingsCoreAsync()
    {
        await ReadVelocityForceCoreAsync();
        await ReadHomeDistanceCoreAsync();
        await ReadFeedingDistanceCoreAsync();
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString403());
    }

    private async Task ReadHomeDistanceCoreAsync()
    {
        (bool succeeded, string responseText) reply = await SendCommandAsync(StringTable.GetString413(), o => o.Contains(StringTable.GetString443(), StringComparison.OrdinalIgnoreCase));
        double? distance = PlotterProtocol.ParseHomeDistance(reply.responseText);
        HomeDistance = distance?.ToString(CultureInfo.InvariantCulture) ?? StringTable.GetString272();
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString414() + HomeDistance);
    }

    private async Task ReadFeedingDistanceCoreAsync()
    {
        (bool succeeded, string responseText) reply = await SendCommandAsync(StringTable.GetString410(), o => o.Contains(StringTable.GetString444(), StringComparison.OrdinalIgnoreCase));
        FeedingDistance = PlotterProtocol.ParseColonValue(reply.responseText, StringTable.GetString411()) ?? StringTable.GetString272();
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString412() + FeedingDistance);
    }

    /// <summary>
    /// Device id and user come from two separate commands, each over its own session.
    /// </summary>
    private async Task ReadDeviceInfoCoreAsync()
    {
        (bool succeeded, string responseText) deviceReply = await SendCommandAsync(StringTable.GetString404(), o => o.Contains(StringTable.GetString445(), StringComparison.OrdinalIgnoreCase));
        DeviceId = PlotterProtocol.ParseColonValue(deviceReply.responseText, StringTable.GetString405()) ?? StringTable.GetString272();
        (bool succeeded, string responseText) userReply = await SendCommandAsync(StringTable.GetString406(), o => o.Contains(StringTable.GetString446(), StringComparison.OrdinalIgnoreCase));
        User = PlotterProtocol.ParseColonValue(userReply.responseText, StringTable.GetString407()) ?? StringTable.GetString272();
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString408() + DeviceId + StringTable.GetString409() + User);
    }

    private async Task ReadReactionCoreAsync()
    {
        (bool succeeded, string responseText) reply = await SendCommandAsync(StringTable.GetString415(), o => o.Contains(StringTable.GetString146(), StringComparison.OrdinalIgnoreCase));
        var reaction = PlotterProtocol.ParseReactionSettings(reply.responseText);
        // The boolean in Item1 picks one of two labels, which is followed by a separator and the
        // value of Item2.
        ReactionSettings = reaction.HasValue
            ? $"{(reaction.Value.Item1 ? StringTable.GetString417() : StringTable.GetString416())}{StringTable.GetString418()}{reaction.Value.Item2}"
            : StringTable.GetString272();
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString419() + ReactionSettings);
    }

    /// <summary>
    /// Non-numeric input, such as "abc", only logs a message and sends nothing. Input such as "12"
    /// is formatted into the command template as 12.
    /// </summary>
    private async Task SetForceCoreAsync()
    {
        if (int.TryParse(SetForceValue, out var result))
        {
            (bool sent, _) = await SendCommandAsync(string.Format(StringTable.GetString338(), result), o => true, 5000, 250);
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString437() + result + StringTable.GetString438() + (sent ? StringTable.GetString428() : StringTable.GetString427()));
            // Force is updated from the typed value, not read back from the device, and only when
            // SendCommandAsync reports success.
            if (sent)
            {
                Force = result.ToString(CultureInfo.InvariantCulture);
            }
        }
        else
        {
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString436());
        }
    }

    /// <summary>
    /// Works the same way as SetForceCoreAsync, but with the speed template, and it updates
    /// Velocity.
    /// </summary>
    private async Task SetSpeedCoreAsync()
    {
        if (int.TryParse(SetSpeedValue, out var result))
        {
            (bool sent, _) = await SendCommandAsync(string.Format(StringTable.GetString339(), result), o => true, 5000, 250);
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString440() + result + StringTable.GetString438() + (sent ? StringTable.GetString428() : StringTable.GetString427()));
            if (sent)
            {
                Velocity = result.ToString(CultureInfo.InvariantCulture);
            }
        }
        else
        {
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString439());
        }
    }

    /// <summary>
    /// Like TestCommandCoreAsync below, this only reports whether the exchange succeeded; the reply
    /// text is discarded.
    /// </summary>
    private async Task SaveParametersCoreAsync()
    {
        (bool sent, _) = await SendCommandAsync(StringTable.GetString353(), o => true, 5000, 250);
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString426() + (sent ? StringTable.GetString428() : StringTable.GetString427()));
    }

    private async Task TestCommandCoreAsync()
    {
        (bool sent, _) = await SendCommandAsync(StringTable.GetString355(), o => true, 5000, 250);
        AppendDebugConsole(StringTable.GetString277(), StringTable.GetString441() + (sent ? StringTable.GetString428() : StringTable.GetString427()));
    }

    private async Task SendRawCommandCoreAsync()
    {
        // A null RawCommand is treated as empty, so blank or whitespace-only input reaches the
        // branch below and nothing is sent.
        string trimmedOrEmpty = (RawCommand ?? string.Empty).Trim();
        if (string.IsNullOrWhiteSpace(trimmedOrEmpty))
        {
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString429());
        }
        else
        {
            (bool succeeded, string responseText) reply = await SendCommandAsync(trimmedOrEmpty, o => true, 6000, 400);
            // A blank reply is replaced by fallback text, so the field never appears empty after a
            // send.
            LastRawResponse = string.IsNullOrWhiteSpace(reply.responseText) ? StringTable.GetString430() : reply.responseText;
            AppendDebugConsole(StringTable.GetString277(), StringTable.GetString431() + trimmedOrEmpty + StringTable.GetString432() + (reply.succeeded ? StringTable.GetString434() : StringTable.GetString433()) + StringTable.GetString435() + LastRawResponse);
        }
    }

    /// <summary>
    /// Serialises device operations and turns any exception from them into a status message and a
    /// debug console line, instead of letting it reach the caller.
    /// </summary>
    private async Task RunExclusiveAsync(string operationName, Func<Task> action)
    {
        // A second request while busy is dropped silently: no status change and no console entry.
        if (!IsBusy)
        {
            try
            {
                IsBusy = true;
                StatusText = StringTable.GetString468() + operationName;
                // Exceptions thrown by SendCommandAsync, such as the one for a missing saved
                // device, surface here.
                await action();
                StatusText = StringTable.GetString469() + operationName;
            }
            catch (Exception ex)
            {
                StatusText = StringTable.GetString244() + operationName;
                AppendDebugConsole(StringTable.GetString277(), operationName + StringTable.GetString470() + ex.Message);
            }
            finally
            {
                // Cleared in finally so that a failed operation does not leave the page locked.
                IsBusy = false;
            }
        }
    }

    private void AddOperationLog(string message)
    {
        string text = string.Concat(DateTime.Now.ToString(StringTable.GetString155()), StringTable.GetString158(), message);
        OperationLog.Insert(0, text);
        while (OperationLog.Count > 200)
        {
            OperationLog.RemoveAt(OperationLog.Count - 1);
        }
        if (string.IsNullOrWhiteSpace(OperationLogText))
        {
            OperationLogText = text;
        }
        else
        {
            OperationLogText = OperationLogText + Environment.NewLine + text;
        }
        AppendDebugConsole(StringTable.GetString277(), message);
    }

    // Opens a session to the saved device, sends the command and collects everything the device
    // sends back. The session is always closed and the trace published, whatever the outcome.
    private async Task<(bool succeeded, string responseText)> SendCommandAsync(string command, Func<string, bool> isComplete, int timeoutMs = 5000, int settleDelayMs = 300)
    {
        // Throws before any trace is started. That exception reaches RunExclusiveAsync and no
        // trace is appended.
        BluetoothDeviceDto? device = _bluetoothDeviceService.SavedDevice;
        if (device == null || string.IsNullOrWhiteSpace(device.Address))
        {
            throw new InvalidOperationException(StringTable.GetString448());
        }
        // The builder collects this call's timestamped trace, while capturedLines holds only the
        // escaped lines the session reports.
        StringBuilder sb = new();
        List<string> capturedLines = [];
        BluetoothSession? session = null;
        Action<string>? traceHandler = null;

        void AppendTimestampedLine(string line)
        {
            sb.AppendLine(string.Concat(DateTime.Now.ToString(StringTable.GetString155()), StringTable.GetString158(), line));
        }

        // Subscribed as the session's trace handler, so every reported line goes both into the
        // response and into the trace.
        void RecordLine(string line)
        {
            string escaped = EscapeControlCharacters(line);
            // The lock guards the list because RecordLine can run while the response snapshot
            // below is taken.
            lock (capturedLines)
            {
                capturedLines.Add(escaped);
            }
            AppendTimestampedLine(StringTable.GetString447() + escaped);
        }

        try
        {
            AppendTimestampedLine(StringTable.GetString449() + device.Name + StringTable.GetString450() + device.Address + StringTable.GetString221());
            session = new BluetoothSession(device.Address);
            // Connecting may take up to 10 s, separately from the receive timeout.
            bool connected = await session.ConnectAsync(10000);
            AppendTimestampedLine(connected ? StringTable.GetString452() : StringTable.GetString451());
            if (!connected)
            {
                // On early returns the finally block appends the trace.
                return (false, string.Empty);
            }
            // Kept in a variable so that finally unsubscribes only when a subscription was
            // actually made.
            traceHandler = RecordLine;
            session.SubscribeTrace(traceHandler);
            AppendTimestampedLine(StringTable.GetString453() + command);
            // The receive task is started before the command is sent, so listening is already
            // under way when the command goes out.
            Task<string> receiveTask = session.ReceiveAsync(isComplete, timeoutMs);
            bool sent = await session.SendAsync(command);
            AppendTimestampedLine(StringTable.GetString454() + (sent ? StringTable.GetString428() : StringTable.GetString427()));
            // On a failed send the receive task is never awaited, and finally closes the session.
            if (!sent)
            {
                return (false, string.Empty);
            }
            string responseText = await receiveTask;
            // ReceiveAsync's own result is only logged; the returned response is built from the
            // captured trace lines instead.
            AppendTimestampedLine(responseText == null ? StringTable.GetString456() : StringTable.GetString455() + responseText);
            // The short wait lets trace lines that arrive after the receive completes still be
            // captured before the snapshot.
            if (settleDelayMs > 0)
            {
                await Task.Delay(settleDelayMs);
            }
            string response;
            lock (capturedLines)
            {
                // Lines are joined with no separator between them.
                response = string.Concat(capturedLines);
            }
            AppendTimestampedLine(StringTable.GetString457() + response);
            LastRawResponse = response;
            // Success here means the session connected, the command was sent and the receive task
            // finished, whatever text it returned.
            return (true, response);
        }
        finally
        {
            // Unsubscribing before the disconnect keeps RecordLine from adding to capturedLines
            // during teardown.
            if (session != null && traceHandler != null)
            {
                session.UnsubscribeTrace(traceHandler);
            }
            if (session != null)
            {
                try
                {
                    // Dispose runs even when the disconnect throws, so the session is released.
                    try
                    {
                        await session.DisconnectAsync();
                    }
                    finally
                    {
                        session.Dispose();
                    }
                    AppendTimestampedLine(StringTable.GetString458());
                }
                catch
                {
                    // Any failure during disconnect or dispose is logged and swallowed. The result
                    // or the exception from the try block still goes through, and the trace is
                    // still published.
                    AppendTimestampedLine(StringTable.GetString459());
                }
            }
            // Runs on every path through the try block, including thrown exceptions, so failed
            // attempts also appear in TraceText and the debug console.
            AppendTrace(sb.ToString());
        }
    }

    /// <summary>
    /// Blank traces are ignored. Otherwise the trace is added to TraceText after a separator line,
    /// and each non-empty line is echoed to the debug console under its own category.
    /// </summary>
    private void AppendTrace(string traceText)
    {
        if (string.IsNullOrWhiteSpace(traceText))
        {
            return;
        }
        string separator = Environment.NewLine + StringTable.GetString279() + Environment.NewLine;
        TraceText = string.IsNullOrWhiteSpace(TraceText) ? traceText : TraceText + separator + traceText;
        // Splitting on two separators with RemoveEmptyEntries drops blank lines, so only lines
        // with content are echoed.
        string[] lines = traceText.Split(new string[] { StringTable.GetString280(), StringTable.GetString281() }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            AppendDebugConsole(StringTable.GetString282(), lines[i]);
        }
    }

    private void AppendDebugConsole(string category, string message)
    {
        // Each entry is a timestamp, the category and the message, joined with fixed strings from
        // the string table.
        string text = string.Concat(DateTime.Now.ToString(StringTable.GetString155()), StringTable.GetString156(), category, StringTable.GetString157(), message);
        if (string.IsNullOrWhiteSpace(DebugConsoleText))
        {
            DebugConsoleText = text;
            return;
        }
        DebugConsoleText = DebugConsoleText + Environment.NewLine + text;
    }

    /// <summary>
    /// A null line becomes empty text. The two replacements run in sequence, and the second targets
    /// one of the strings AppendTrace splits on.
    /// </summary>
    private static string EscapeControlCharacters(string text)
    {
        if (text == null)
        {
            return string.Empty;
        }
        return text.Replace(StringTable.GetString283(), StringTable.GetString284()).Replace(StringTable.GetString281(), StringTable.GetString285());
    }

    /// <summary>
    /// Counts as complete when the trimmed text starts with either of two prefixes, compared
    /// case-insensitively, and the character at index 1 is a digit.
    /// </summary>
    private static bool IsVelocityForceResponse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }
        string trimmed = text.Trim();
        if (trimmed.StartsWith(StringTable.GetString286(), StringComparison.OrdinalIgnoreCase) && trimmed.Length > 1 && char.IsDigit(trimmed[1]))
        {
            return true;
        }
        if (trimmed.StartsWith(StringTable.GetString287(), StringComparison.OrdinalIgnoreCase) && trimmed.Length > 1 && char.IsDigit(trimmed[1]))
        {
            return true;
        }
        return false;
    }

    // Returns the last 250 lines of the newest log file in the application's log folder,
    // or a placeholder text if there is none.
    private static string ReadLatestLogTail()
    {
        // The folder is resolved from the application's base directory, not the current working
        // directory.
        string logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString159());
        if (!Directory.Exists(logFolder))
        {
            return StringTable.GetString288();
        }
        // Among the files that match the pattern, the one with the latest last-write time is
        // chosen.
        string? path = Directory.GetFiles(logFolder, StringTable.GetString289()).OrderByDescending(File.GetLastWriteTime).FirstOrDefault();
        if (path == null)
        {
            return StringTable.GetString290();
        }
        // The whole file is read before trimming, so large logs are fully loaded on each refresh.
        string[] lines = File.ReadAllLines(path);
        IEnumerable<string> source = lines.Length > 250 ? lines.Skip(lines.Length - 250) : lines.AsEnumerable();
        return string.Join(Environment.NewLine, source);
    }
}
