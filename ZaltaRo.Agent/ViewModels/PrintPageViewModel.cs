/*
 * Lets a user send one file to the plotter and shows how the job goes, both in bindable text and
 * brush properties on this model and in a shared print-session state service. PrintAsync checks
 * the file id, the rotation and whether a Bluetooth device is saved before it starts a session. It
 * then hands the job to the plotter print service and listens to that service's phase event for
 * the duration of that one call. Initialize must run before status changes or phase texts can
 * reach the UI, because both go through the injected dispatcher. The Print command is enabled only
 * while no print is running and the application status is Ready.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Infrastructure;
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Agent.Services.Bluetooth;
using ZaltaRo.Agent.Services.Plotter;
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Agent.ViewModels;

public partial class PrintPageViewModel : ObservableObject
{
    private readonly IPlotterPrintService _plotterPrintService;
    private readonly IBluetoothDeviceService _bluetoothService;
    private readonly IApplicationStatusService _applicationStatus;
    private readonly IPrintSessionStateService _printSessionState;
    private readonly ILogger<PrintPageViewModel> _logger;
    /// <summary>
    /// Stays null until Initialize runs. Calls made through it with ?. do nothing while it is null,
    /// so phase texts raised earlier are lost.
    /// </summary>
    private IDispatcher? _dispatcher;
    private readonly IReadOnlyList<CutTypeOption> _cutTypeOptions;

    [ObservableProperty] private CutTypeOption _selectedCutType;
    [ObservableProperty] private string _fileId = string.Empty;
    [ObservableProperty] private string _rotation = "0";
    [ObservableProperty] private bool _mirrorX;
    [ObservableProperty] private bool _mirrorY;
    [ObservableProperty] private bool _exchangeXY;
    [ObservableProperty] private bool _centerOnSheet = true;
    [ObservableProperty] private string _printStatusText = string.Empty;
    [ObservableProperty] private string _printResultText = string.Empty;
    [ObservableProperty] private Brush _printResultBrush = Brushes.Gray;
    [ObservableProperty] private bool _isPrinting;
    [ObservableProperty] private bool _isPlotterUnavailable;

    public PrintPageViewModel(
        IPlotterPrintService plotterPrintService,
        IBluetoothDeviceService bluetoothService,
        IApplicationStatusService applicationStatus,
        IPrintSessionStateService printSessionState,
        ILogger<PrintPageViewModel> logger)
    {
        _plotterPrintService = plotterPrintService;
        _bluetoothService = bluetoothService;
        _applicationStatus = applicationStatus;
        _printSessionState = printSessionState;
        _logger = logger;

        // The options are built once per instance. The page shows them in this list order.
        _cutTypeOptions = new List<CutTypeOption>
        {
            new(CutTypeId.AUTO, "Ingen"),
            new(CutTypeId.XS, "Skär papper"),
            new(CutTypeId.S, "Bøyeguide"),
            new(CutTypeId.M, "Enkeltsnitt"),
            new(CutTypeId.L, "Dobbeltsnitt"),
            new(CutTypeId.XL, "Fullt snitt")
        };

        // The first option, AUTO, is the default cut type.
        SelectedCutType = CutTypeOptions[0];
    }

    /// <summary>
    /// Injiserer UI-dispatcher og abonnerer på applikasjonsstatus-endringer.
    /// Må kalles fra UI-tråden (typisk Page.Loaded).
    /// </summary>
    public void Initialize(IDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
        SubscribeToApplicationStatus();
        // The status the page starts with counts too, not only later changes.
        UpdateAvailabilityState();
    }

    public IReadOnlyList<CutTypeOption> CutTypeOptions => _cutTypeOptions;

    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task PrintAsync()
    {
        // The id must parse as a positive int, so "0", "-3", "abc" and "" all fail here. The
        // method returns before Start is called, so no session is opened, and CannotPrint reports
        // the reason instead.
        if (!int.TryParse(FileId, out var fileId) || fileId <= 0)
        {
            _logger.LogWarning("Ugyldig fil-ID forsøkt brukt til utstedelse: {FileId}", FileId);
            _printSessionState.CannotPrint("Ugyldig fil-ID");
            PrintResultText = "Ugyldig fil-ID";
            PrintResultBrush = Brushes.Red;
            return;
        }

        // Uses the invariant culture, so "90.5" parses the same on any UI locale. Text that does
        // not parse, such as "90,5" or "", falls back to 0.0 instead of being refused.
        var rotation = double.TryParse(Rotation, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedRotation)
            ? parsedRotation
            : 0.0;

        // Kjenn igjen plotteren hvis Bluetooth-enheten er lagret
        var savedDevice = _bluetoothService.SavedDevice;
        // Only the presence of a saved device is checked. Like a bad id, a missing device is
        // refused before any session starts.
        if (savedDevice is null)
        {
            _logger.LogWarning("Plotter ikke funnet lokalt — ingen lagret Bluetooth-enhet (Id={FileId})", fileId);
            _printSessionState.CannotPrint("Ingen plotter funnet");
            PrintResultText = "Ingen plotter funnet";
            PrintResultBrush = Brushes.Red;
            return;
        }

        _logger.LogInformation(
            "Utstedelse initiert: Id={FileId}, CutType={CutType}, Rotation={Rotation}°, Mirror=({MirrorX},{MirrorY}), Exchange={Exchange}, Center={Center}",
            fileId, SelectedCutType.Value, rotation, MirrorX, MirrorY, ExchangeXY, CenterOnSheet);

        // Marker utstedelse aktiv i felles status
        _printSessionState.Start(
            "direct-lecalo",
            $"Lecalo Id {fileId}");

        // IsPrinting makes CanPrint return false. The finally block is the only place that clears
        // it.
        IsPrinting = true;
        PrintStatusText = "Kobler til plotter…";
        PrintResultText = $"Lecalo Id {fileId} / {SelectedCutType.Value} / {rotation}°  Spegl=({MirrorX},{MirrorY}) Bytt={ExchangeXY} Midt={CenterOnSheet}";
        PrintResultBrush = Brushes.Gray;

        // A new local handler is made on each call and captures this call's fileId. The shared
        // state is updated on the thread that raises the event, while the status text is set
        // inside the dispatcher call.
        void OnPhaseChanged(PrintPhase phase)
        {
            _logger.LogInformation("Utstedelse Id={FileId} fase: {Phase}", fileId, phase);

            // Oppdater felles statusmodell som UI lytter på
            _printSessionState.UpdatePhase(phase);

            _dispatcher?.Invoke(() =>
            {
                // Any phase not listed here, for example one added to PrintPhase later, shows
                // "Klar".
                var (statusText, brush) = phase switch
                {
                    PrintPhase.Connecting => ("Kobler til plotter…", Brushes.Orange),
                    PrintPhase.RequestingData => ("Henter plottedata…", Brushes.Orange),
                    PrintPhase.Sending => ("Sender til plotter…", Brushes.Orange),
                    PrintPhase.AckReceived => ("Håndshake bekreftet av plotter", Brushes.DodgerBlue),
                    PrintPhase.Cutting => ("Skærer med plotter…", Brushes.DodgerBlue),
                    PrintPhase.Completed => ("Klar ✓", Brushes.Green),
                    PrintPhase.Failed => ("Utstedelse mislyktes", Brushes.Red),
                    PrintPhase.Timeout => ("Tidsavbrudd — plotter ikke i beredskap", Brushes.Red),
                    _ => ("Klar", Brushes.Gray),
                };
                PrintStatusText = statusText;
            });
        }

        // Subscribing before the await lets phases raised during the call reach the handler.
        // Because the handler is removed in finally, repeated prints do not pile up handlers.
        _plotterPrintService.PrintPhaseChanged += OnPhaseChanged;

        try
        {
            // Returns a tuple. Both message and deviceName may be null, and the branches below
            // fall back to "N/A" or "Ukjent feil" in that case.
            var (success, message, deviceName) = await _plotterPrintService.PrintLecaloFileAsync(
                fileId, null, SelectedCutType.Value, rotation, MirrorX, MirrorY, ExchangeXY, CenterOnSheet);

            // These final texts replace whatever the phase handler last wrote to PrintStatusText.
            if (success)
            {
                _logger.LogInformation("Utstedelse vellykket: Id={FileId}, Plotter={Response}", fileId, deviceName ?? "N/A");
                PrintStatusText = "Klar ✓";
                PrintResultText = $"✓ {deviceName}  (OK)";
                PrintResultBrush = Brushes.Green;
            }
            else
            {
                _logger.LogWarning("Utstedelse mislyktes: Id={FileId}, Melding={Message}", fileId, message ?? "N/A");
                PrintStatusText = "Utstedelse mislyktes";
                PrintResultText = message ?? "Ukjent feil";
                PrintResultBrush = Brushes.Red;
            }

            // Marker som fullført/feilet i felles status
            _printSessionState.Complete(success, message, deviceName);
        }
        catch (Exception ex)
        {
            // An exception ends the session as a failure with the exception message and no device
            // name, the same as a reported failure.
            _logger.LogError(ex, "Utstedelse feilet med unntak: Id={FileId}", fileId);
            PrintStatusText = "Utstedelse mislyktes";
            PrintResultText = $"Feil: {ex.Message}";
            PrintResultBrush = Brushes.Red;

            // Marker som feilet i felles status
            _printSessionState.Complete(false, ex.Message, null);
        }
        finally
        {
            // Runs on every exit after the subscription. The early returns above happen before
            // subscribing, so they have nothing to remove.
            _plotterPrintService.PrintPhaseChanged -= OnPhaseChanged;
            IsPrinting = false;
            // Asks the command to query CanPrint again now that IsPrinting is false. It stays
            // disabled if the status is no longer Ready.
            PrintCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Reads the status live. For example, while idle with status NoPlotter this returns false.
    /// </summary>
    private bool CanPrint() => !IsPrinting && _applicationStatus.Status == ApplicationStatusKind.Ready;

    private void SubscribeToApplicationStatus()
    {
        // Without INotifyPropertyChanged no handler is added, and IsPlotterUnavailable keeps the
        // value set in Initialize. Calling Initialize again adds one more handler each time.
        if (_applicationStatus is INotifyPropertyChanged notify)
            notify.PropertyChanged += OnApplicationStatusPropertyChanged;
    }

    private void OnApplicationStatusPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null or empty PropertyName, which signals that all properties changed, does not equal
        // "Status" and is ignored too.
        if (e.PropertyName != nameof(IApplicationStatusService.Status))
            return;

        _dispatcher?.Invoke(UpdateAvailabilityState);
    }

    private void UpdateAvailabilityState()
    {
        var status = _applicationStatus.Status;
        // Only NoPlotter and PlotterUnavailable set this flag. Other non-Ready states still block
        // printing through CanPrint without setting it.
        IsPlotterUnavailable = status is ApplicationStatusKind.NoPlotter or ApplicationStatusKind.PlotterUnavailable;
        // Needed because CanPrint depends on Status, and the command does not see status changes
        // on its own.
        PrintCommand.NotifyCanExecuteChanged();
    }
}
