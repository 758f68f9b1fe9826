/*
 * A view model for a page that shows one membrane record and sends it to a cutting plotter with a
 * chosen cut type, material, rotation and mirroring. The constructor picks the first cut type and
 * the "Без материала" option. Initialize stores the dispatcher and starts tracking plotter
 * availability. SetMembrane fills the display fields and reloads materials from the API.
 * PrintAsync checks that a membrane and a paired device exist, then reports start, each phase and
 * the outcome to the shared print session state service. The print command is enabled only while
 * idle, with a membrane set and application status Ready, so each change to these re-queries it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AppClient;
using ZaltaRo.Agent.Infrastructure;
using ZaltaRo.Agent.Services;
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Agent.Services.Bluetooth;
using ZaltaRo.Agent.Services.Plotter;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using Microsoft.Extensions.Logging;

namespace ZaltaRo.Agent.ViewModels;

/// <summary>Состояние печати лимбуса на режущем плоттере.</summary>
public partial class MembranePrintPageViewModel : ObservableObject
{
    private readonly IPlotterPrintService _plotterPrintService;
    private readonly IBluetoothDeviceService _bluetoothService;
    private readonly IApplicationStatusService _applicationStatus;
    private readonly ILecaloMaterialsClient _materialsClient;
    private readonly IApiUrlProvider _apiUrlProvider;
    private readonly IPrintSessionStateService _printSessionState;
    private readonly ILogger<MembranePrintPageViewModel> _logger;
    /// <summary>
    /// Null until Initialize runs; while null, both phase updates and status updates skip the UI
    /// change without error.
    /// </summary>
    private IDispatcher? _dispatcher;

    // --- Модель страницы ---

    private LecaloMembraneDto? _membrane;

    /// <summary>Лимбус, выбранный в списке.</summary>
    public LecaloMembraneDto? Membrane => _membrane;

    [ObservableProperty]
    private string _membraneName = string.Empty;

    [ObservableProperty]
    private string _membraneSize = "—";

    /// <summary>
    /// Built by FormatDimensions; it keeps "—" until a membrane is set.
    /// </summary>
    [ObservableProperty]
    private string _membraneDimensions = "—";

    /// <summary>
    /// Null when the membrane has no image path, so the view has no URL to load.
    /// </summary>
    [ObservableProperty]
    private string? _fullImageUrl;

    // --- Опции печати ---

    /// <summary>Типы резки для плоттера</summary>
    public IReadOnlyList<CutTypeOption> CutTypeOptions { get; } =
    [
        new CutTypeOption(CutTypeId.AUTO, "Автоматически"),
        new CutTypeOption(CutTypeId.XS, "Стандарт"),
        new CutTypeOption(CutTypeId.S, "Индивидуальный"),
        new CutTypeOption(CutTypeId.M, "Компактный"),
        new CutTypeOption(CutTypeId.L, "Без границ"),
        new CutTypeOption(CutTypeId.XL, "Паллетный"),
    ];

    /// <summary>Материалы из API, в т.ч. «Без материала» (Id == null).</summary>
    public ObservableCollection<MaterialOption> MaterialOptions { get; } = new()
    {
        new MaterialOption(null, "Без материала"),
    };

    /// <summary>
    /// The constructor assigns the first option, so this is non-null once construction ends;
    /// LoadMaterialsAsync replaces it after each reload.
    /// </summary>
    [ObservableProperty]
    private MaterialOption _selectedMaterialOption = null!;

    [ObservableProperty]
    private CutTypeOption _selectedCutType = null!;

    /// <summary>Варианты угла поворота, отображаемые в UI</summary>
    public IReadOnlyList<string> RotationOptions { get; } = ["0", "90", "180"];

    /// <summary>Угол поворота (0, 90, 180)</summary>
    [ObservableProperty]
    private string _rotation = "0";

    /// <summary>Отразить по оси X (по горизонтали)</summary>
    [ObservableProperty]
    private bool _mirrorX;

    /// <summary>Отразить по оси Y (по вертикали)</summary>
    [ObservableProperty]
    private bool _mirrorY;

    /// <summary>Поменять местами оси X и Y</summary>
    [ObservableProperty]
    private bool _exchangeXY;

    /// <summary>Центрировать изображение на листе</summary>
    [ObservableProperty]
    private bool _centerOnSheet = true;

    // --- Состояние печати ---

    [ObservableProperty]
    private string _printStatusText = string.Empty;

    /// <summary>
    /// Filled only when a print ends or is refused; PrintResultBrush colours it gray while pending,
    /// green on success and red on failure.
    /// </summary>
    [ObservableProperty]
    private string _printResultText = string.Empty;

    [ObservableProperty]
    private Brush _printResultBrush = Brushes.Gray;

    /// <summary>
    /// True only during PrintAsync; CanPrint reads it to block a second print.
    /// </summary>
    [ObservableProperty]
    private bool _isPrinting;

    /// <summary>
    /// Recomputed by UpdateAvailabilityState whenever the application status changes.
    /// </summary>
    [ObservableProperty]
    private bool _isPlotterUnavailable;

    /// <summary>Действие «Назад».</summary>
    public Action? OnBackRequested { get; set; }

    public MembranePrintPageViewModel(
        IPlotterPrintService plotterPrintService,
        IBluetoothDeviceService bluetoothService,
        IApplicationStatusService applicationStatus,
        ILecaloMaterialsClient materialsClient,
        IApiUrlProvider apiUrlProvider,
        IPrintSessionStateService printSessionState,
        ILogger<MembranePrintPageViewModel> logger)
    {
        _plotterPrintService = plotterPrintService;
        _bluetoothService = bluetoothService;
        _applicationStatus = applicationStatus;
        _materialsClient = materialsClient;
        _apiUrlProvider = apiUrlProvider;
        _printSessionState = printSessionState;
        _logger = logger;
        // Index 0 is AUTO and "Без материала", so a print can start with no choice made.
        SelectedCutType = CutTypeOptions[0];
        SelectedMaterialOption = MaterialOptions[0];
    }

    public void Initialize(IDispatcher dispatcher)
    {
        // Stored before subscribing so the status handler can marshal to the UI thread from its
        // first call.
        _dispatcher = dispatcher;
        SubscribeApplicationStatus();
        // The handler follows later changes; the status the page starts with is shown here.
        UpdateAvailabilityState();
    }

    /// <summary>Устанавливает лимбус и загружает список материалов.</summary>
    public async void SetMembrane(LecaloMembraneDto membrane)
    {
        // The method is async void, so callers cannot await the material reload;
        // LoadMaterialsAsync catches its own exceptions so none escape here.
        _membrane = membrane;
        MembraneName = membrane.Name;
        MembraneSize = string.IsNullOrEmpty(membrane.Size) ? "—" : membrane.Size;
        MembraneDimensions = FormatDimensions(membrane.X, membrane.Y);
        FullImageUrl = ResolveImageUrl(membrane.ImagePath);
        // CanPrint depends on Membrane, so the print command is re-queried.
        PrintCommand.NotifyCanExecuteChanged();
        // The material list is fetched again each time a membrane is set.
        await LoadMaterialsAsync();
    }

    private async Task LoadMaterialsAsync()
    {
        try
        {
            var list = await _materialsClient.GetList();
            // The old selection is kept before Clear because the old option objects leave the
            // collection and must be matched again by Id.
            var prev = SelectedMaterialOption;
            MaterialOptions.Clear();
            MaterialOptions.Add(new MaterialOption(null, "Без материала"));
            foreach (var m in list)
            {
                MaterialOptions.Add(new MaterialOption(m.Id, m.Name));
            }

            // Falls back to "Без материала" first; for example, if the old Id was 7 and the new
            // list has no Id 7, the selection stays on index 0.
            SelectedMaterialOption = MaterialOptions[0];
            var restore = MaterialOptions.FirstOrDefault(o =>
                o.Id == prev?.Id);
            if (restore != null)
            {
                SelectedMaterialOption = restore;
            }
        }
        catch (Exception ex)
        {
            // On any failure the list shrinks to the single "Без материала" entry, so a print
            // still has a valid material option.
            _logger.LogWarning(ex, "Не удалось загрузить список материалов.");
            MaterialOptions.Clear();
            MaterialOptions.Add(new MaterialOption(null, "Без материала"));
            SelectedMaterialOption = MaterialOptions[0];
        }
    }

    private static string FormatDimensions(string? width, string? height)
    {
        // "—" is returned only when both sides are blank; otherwise a null side becomes "—", so
        // ("120", null) gives "120 x —", while a whitespace-only side is kept as it is.
        if (string.IsNullOrWhiteSpace(width) && string.IsNullOrWhiteSpace(height))
        {
            return "—";
        }

        return $"{width ?? "—"} x {height ?? "—"}";
    }

    /// <summary>Возвращает абсолютный URL изображения: если path уже полный URL — как есть; иначе склеивает BaseUrl + path.</summary>
    private string? ResolveImageUrl(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        // Absolute http or https paths are returned unchanged, compared without regard to case.
        if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
            path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            return path;
        }

        // Exactly one slash joins the parts; BaseUrl "X/" with path "/img/a.png" gives
        // "X/img/a.png".
        return _apiUrlProvider.BaseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
    }

    /// <summary>Вернуться к списку лимбусов</summary>
    [RelayCommand]
    private void GoBack() => OnBackRequested?.Invoke();

    /// <summary>Отправить лимбус на печать</summary>
    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task PrintAsync()
    {
        // CanPrint already requires a membrane, but a direct call to the method still reaches this
        // check.
        if (Membrane == null)
        {
            _logger.LogWarning("Попытка печати, когда лимбус не загружен.");
            _printSessionState.CannotPrint("Лимбус не загружен.");
            PrintResultText = "Лимбус не загружен.";
            PrintResultBrush = Brushes.Red;
            return;
        }

        // Parsed with the invariant culture; the offered values are "0", "90" and "180", and any
        // text that fails to parse prints with rotation 0.
        if (!double.TryParse(Rotation, NumberStyles.Float, CultureInfo.InvariantCulture, out var rotation))
        {
            rotation = 0;
        }

        // A print needs a saved paired device; this refusal, like the one for a missing membrane,
        // reports CannotPrint and never calls Start.
        if (_bluetoothService.SavedDevice == null)
        {
            _logger.LogWarning("Попытка печати, когда устройство не сопряжено. MembraneId={MembraneId}.", Membrane.Id);
            _printSessionState.CannotPrint("Устройство не сопряжено.");
            PrintResultText = "Устройство не сопряжено.";
            PrintResultBrush = Brushes.Red;
            return;
        }

        _logger.LogInformation(
            "Запрос на печать: MembraneId={MembraneId}, MaterialId={MaterialId}, CutType={CutTypeId}, Rotation={Rotation}, MirrorX={MirrorX}, MirrorY={MirrorY}, ExchangeXY={ExchangeXY}, CenterOnSheet={CenterOnSheet}.",
            Membrane.Id, SelectedMaterialOption?.Id, SelectedCutType.Value, rotation, MirrorX, MirrorY, ExchangeXY, CenterOnSheet);

        // The session starts only after both checks pass, so Complete is always paired with this
        // Start.
        _printSessionState.Start("membrane", $"Лимбус {Membrane.Id}");

        IsPrinting = true;
        PrintStatusText = "Подключение…";
        PrintResultText = string.Empty;
        PrintResultBrush = Brushes.Gray;
        // Attached just before the call and detached in finally, so phase events reach this page
        // only during its own print.
        _plotterPrintService.PrintPhaseChanged += OnPrintPhaseChanged;
        try
        {
            // The third tuple element is shown as the plotter's message in the result text and
            // logged as the notification.
            var (success, error, deviceName) = await _plotterPrintService.PrintLecaloFileAsync(
                Membrane.Id,
                SelectedMaterialOption?.Id,
                SelectedCutType.Value,
                rotation,
                MirrorX,
                MirrorY,
                ExchangeXY,
                CenterOnSheet);

            if (success)
            {
                _logger.LogInformation("Печать завершена: MembraneId={MembraneId}, notification={Notification}.", Membrane.Id, deviceName ?? "нет");
                PrintStatusText = "Готово";
                // A null device name becomes empty text, for example "Сообщение: \n\nОтвет
                // плоттера получен.".
                PrintResultText = "Сообщение: " + deviceName + "\n\nОтвет плоттера получен.";
                PrintResultBrush = Brushes.Green;
            }
            else
            {
                _logger.LogWarning("Печать завершилась ошибкой: MembraneId={MembraneId}, error={Error}.", Membrane.Id, error ?? "нет");
                PrintStatusText = "Ошибка";
                PrintResultText = error ?? "Неизвестная ошибка";
                PrintResultBrush = Brushes.Red;
            }

            // Reached only when the call returns; a thrown exception reports failure from the
            // catch block instead.
            _printSessionState.Complete(success, error, deviceName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при печати лимбуса. MembraneId={MembraneId}.", Membrane.Id);
            PrintStatusText = "Ошибка";
            PrintResultText = $"Ошибка: {ex.Message}";
            PrintResultBrush = Brushes.Red;
            _printSessionState.Complete(false, ex.Message, null);
        }
        finally
        {
            _plotterPrintService.PrintPhaseChanged -= OnPrintPhaseChanged;
            IsPrinting = false;
            // IsPrinting has changed, so CanPrint must be read again to re-enable the button.
            PrintCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Membrane and Status are not observable properties of this class, so SetMembrane and
    /// UpdateAvailabilityState re-query the command after changing them.
    /// </summary>
    private bool CanPrint() =>
        !IsPrinting &&
        Membrane != null &&
        _applicationStatus.Status == ApplicationStatusKind.Ready;

    /// <summary>
    /// May run off the UI thread: logging and the session update happen on the caller's thread, and
    /// only PrintStatusText is set through the dispatcher.
    /// </summary>
    private void OnPrintPhaseChanged(PrintPhase phase)
    {
        // Membrane is non-null here because the handler is attached only after PrintAsync has
        // checked it.
        _logger.LogInformation("Смена стадии печати: MembraneId={MembraneId}, phase={Phase}.", Membrane!.Id, phase);

        _printSessionState.UpdatePhase(phase);

        _dispatcher?.Invoke(() =>
        {
            // Only the text of each pair is used; a phase not listed shows "Готово".
            var (statusText, _) = phase switch
            {
                PrintPhase.Connecting => ("Подключение…", Brushes.Orange),
                PrintPhase.RequestingData => ("Запрос данных…", Brushes.Orange),
                PrintPhase.Sending => ("Отправка…", Brushes.Orange),
                PrintPhase.AckReceived => ("ACK получен", Brushes.DodgerBlue),
                PrintPhase.Cutting => ("Вырезание…", Brushes.DodgerBlue),
                PrintPhase.Completed => ("Готово", Brushes.Green),
                PrintPhase.Failed => ("Ошибка", Brushes.Red),
                PrintPhase.Timeout => ("Таймаут", Brushes.Red),
                _ => ("Готово", Brushes.Gray),
            };
            PrintStatusText = statusText;
        });
    }

    private void SubscribeApplicationStatus()
    {
        // If the service does not raise PropertyChanged, availability is computed only once, in
        // Initialize.
        if (_applicationStatus is INotifyPropertyChanged notify)
        {
            notify.PropertyChanged += (_, e) =>
            {
                // Other property changes are ignored so that only a change of Status re-queries
                // the command.
                if (e.PropertyName == nameof(IApplicationStatusService.Status))
                {
                    _dispatcher?.Invoke(UpdateAvailabilityState);
                }
            };
        }
    }

    private void UpdateAvailabilityState()
    {
        // Only NoPlotter and PlotterUnavailable show the plotter as unavailable.
        IsPlotterUnavailable = _applicationStatus.Status is
            ApplicationStatusKind.NoPlotter or ApplicationStatusKind.PlotterUnavailable;
        // CanPrint reads Status, so the button state must follow it.
        PrintCommand.NotifyCanExecuteChanged();
    }
}
