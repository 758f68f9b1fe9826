/*
 * Switches the window between section pages that are held as fixed instances. _membraneOpen
 * decides whether the Catalog section shows the catalog or the membrane print page. The
 * constructor wires the callbacks between pages. A membrane chosen in the catalog opens the print
 * page. The print page's back request clears the flag. The Bluetooth page returns to the print
 * page only while the flag is set. A profile logout is relayed through OnLogoutCompleted.
 * Initialize hands the dispatcher to the pages that take one, and Load shows the selected section.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZaltaRo.Agent.Infrastructure;
using ZaltaRo.Agent.Services.ApplicationStatus;

namespace ZaltaRo.Agent.ViewModels;

/// <summary>
/// The main window: one page per section, the membrane print page inside the catalog section, and
/// the application status line.
/// </summary>
public partial class MainWindowViewModel : ObservableObject
{
    private readonly CatalogPageViewModel _catalog;
    private readonly MembranePrintPageViewModel _membranePrint;
    private readonly PrintPageViewModel _print;
    private readonly BluetoothPageViewModel _bluetooth;
    private readonly PlotterDebugPageViewModel _debug;
    private readonly ProfilePageViewModel _profile;
    /// <summary>
    /// Survives section switches, so leaving Catalog and coming back shows the membrane page again
    /// until its back request clears this.
    /// </summary>
    private bool _membraneOpen;

    [ObservableProperty] private MainSection _selectedSection = MainSection.Catalog;
    [ObservableProperty] private object? _currentPage;

    public MainWindowViewModel(
        CatalogPageViewModel catalog,
        MembranePrintPageViewModel membranePrint,
        PrintPageViewModel print,
        BluetoothPageViewModel bluetooth,
        PlotterDebugPageViewModel debug,
        ProfilePageViewModel profile,
        IApplicationStatusService applicationStatus)
    {
        _catalog = catalog;
        _membranePrint = membranePrint;
        _print = print;
        _bluetooth = bluetooth;
        _debug = debug;
        _profile = profile;
        ApplicationStatus = applicationStatus;

        _catalog.OnMembraneOpened = membrane =>
        {
            _membranePrint.SetMembrane(membrane);
            ShowMembranePrint();
        };
        _membranePrint.OnBackRequested = () =>
        {
            _membraneOpen = false;
            ShowSection(MainSection.Catalog);
        };
        // After a plotter is connected, a membrane that was being printed is shown again.
        _bluetooth.SetReturnToMembranePrintCallback(() =>
        {
            if (_membraneOpen) ShowMembranePrint();
        });
        // The lambda reads the event when invoked, so handlers subscribed after construction are
        // still reached.
        _profile.OnLogoutCompleted = () => OnLogoutCompleted?.Invoke();
    }

    /// <summary>Bound by the status line.</summary>
    public IApplicationStatusService ApplicationStatus { get; }

    /// <summary>
    /// Every MainSection value, in the enum's declared order.
    /// </summary>
    public IReadOnlyList<MainSection> Sections { get; } = Enum.GetValues<MainSection>();

    public event Action? OnLogoutCompleted;

    /// <summary>Passes the UI dispatcher on to the pages that take one.</summary>
    public void Initialize(IDispatcher dispatcher)
    {
        _membranePrint.Initialize(dispatcher);
        _print.Initialize(dispatcher);
        _bluetooth.Initialize(dispatcher);
    }

    public void Load() => ShowSection(SelectedSection);

    public void Unload() => _bluetooth.Unload();

    [RelayCommand]
    private void ShowSection(MainSection section)
    {
        // CurrentPage is set before SelectedSection, so when OnSelectedSectionChanged runs it
        // finds this page already current and does not call back in.
        var page = PageOf(section);
        CurrentPage = page;
        SelectedSection = section;
        // Load runs on every show; the catalog's Load fetches only while it has no tiles.
        if (page is ILoadablePage loadable) loadable.Load();
    }

    partial void OnSelectedSectionChanged(MainSection value)
    {
        // A selection made through the binding shows its page here; a selection made by
        // ShowSection stops at this check.
        if (!ReferenceEquals(CurrentPage, PageOf(value))) ShowSection(value);
    }

    /// <summary>
    /// Any section not listed here falls to the profile page.
    /// </summary>
    private object PageOf(MainSection section) => section switch
    {
        MainSection.Catalog => _membraneOpen ? _membranePrint : _catalog,
        MainSection.Print => _print,
        MainSection.Bluetooth => _bluetooth,
        MainSection.Debug => _debug,
        _ => _profile,
    };

    private void ShowMembranePrint()
    {
        // The flag is set first so that PageOf maps Catalog to the membrane print page.
        _membraneOpen = true;
        ShowSection(MainSection.Catalog);
    }
}
