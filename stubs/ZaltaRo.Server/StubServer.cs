// Stand-in for the ZaltaRo back-end server: host, in-memory store and shared helpers.
using System.Security.Cryptography;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Responses;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var db = new Store();
        var gate = new SemaphoreSlim(1, 1);
        // One request at a time, so the in-memory store needs no locks of its own.
        app.Use(async (context, next) => { await gate.WaitAsync(); try { await next(); } finally { gate.Release(); } });
        MapAuth(app, db);
        MapCatalog(app, db);
        MapAgents(app, db);
        MapSupport(app, db);
        MapOrganization(app, db);
        MapFinance(app, db);
        return app;
    }

    internal static IResult Ok<T>(T value) => Results.Ok(new Result<T> { Succeeded = true, Value = value });
    internal static IResult Done(bool found, string what) => found ? Ok(true) : Missing(what);
    internal static IResult Missing(string what) => Results.NotFound(ErrorResponse.NotFound([$"{what} not found."]));
    internal static IResult Bad(string error) => Results.BadRequest(ErrorResponse.BadRequest([error]));
    internal static IResult Unauthorized() => Results.Json(ErrorResponse.Unauthorized(), statusCode: 401);

    internal static PagedResult<T> Page<T>(IEnumerable<T> items, int? pageNumber, int? pageSize)
    {
        var all = items.ToList();
        int number = Math.Max(pageNumber ?? 1, 1), size = Math.Max(pageSize ?? 10, 1);
        return new PagedResult<T>
        {
            Items = all.Skip((number - 1) * size).Take(size).ToList(),
            TotalCount = all.Count,
            PageNumber = number,
            PageSize = size
        };
    }

    internal static bool InRange(DateTime at, DateTime? from, DateTime? to)
        => (from == null || at >= from.Value.ToUniversalTime()) && (to == null || at <= to.Value.ToUniversalTime());

    internal static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
}

/// <summary>Everything the stand-in keeps, in memory.</summary>
internal class Store
{
    private int _nextId;
    public int NextId() => Interlocked.Increment(ref _nextId);

    public readonly Dictionary<int, UserDto> Users = new();
    public readonly Dictionary<int, string> Passwords = new();
    public readonly Dictionary<string, int> AccessTokens = new();
    public readonly Dictionary<string, int> RefreshTokens = new();
    public readonly Dictionary<string, int> WebBridgeCodes = new();
    public readonly Dictionary<int, (int UserId, UserApiKeyDto Key, string Secret)> ApiKeys = new();

    public readonly Dictionary<int, LecaloCategoryDto> Categories = new();
    public readonly Dictionary<int, LecaloBrandDto> Brands = new();
    public readonly Dictionary<int, LecaloModelDto> Models = new();
    public readonly Dictionary<int, LecaloMembraneDetailDto> Membranes = new();
    public readonly Dictionary<int, LecaloMaterialDetailDto> Materials = new();
    public readonly Dictionary<int, LecaloMembraneFileDto> MembraneFiles = new();
    public readonly Dictionary<string, byte[]> Files = new();

    public readonly Dictionary<Guid, AgentRecord> Agents = new();
    public readonly Dictionary<Guid, PrintJobDto> PrintJobs = new();
    public readonly List<(int Id, DateTime At, int? UserId, ZaltaRo.Contracts.Requests.RecordPrintEventRequest Event)> PrintEvents = new();
    public readonly Dictionary<int, DefectReasonDetailDto> DefectReasons = new();
    public readonly List<ClientErrorListItemDto> ClientErrors = new();

    public readonly Dictionary<int, SupportTicketDetailDto> Tickets = new();
    public readonly Dictionary<int, SupportedDeviceManufacturerDto> Manufacturers = new();
    public readonly Dictionary<int, SupportedDeviceDetailDto> Devices = new();

    public readonly Dictionary<int, CompanyRecord> Companies = new();
    public readonly Dictionary<int, LocationRecord> Locations = new();
    public readonly Dictionary<int, (UserInvitationDto Invitation, string Token)> Invitations = new();

    public readonly Dictionary<int, FilmProductDto> FilmProducts = new();
    public readonly Dictionary<(int ProductId, int? CompanyId, int? LocationId), decimal> PriceOverrides = new();
    public readonly List<(FilmSaleDto Sale, int? UserId)> Sales = new();

    /// <summary>The user whose Bearer token the request carries.</summary>
    public UserDto? Caller(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        return AccessTokens.TryGetValue(header["Bearer ".Length..].Trim(), out var id) && Users.TryGetValue(id, out var user) ? user : null;
    }

    public LoginResponse IssueTokens(UserDto user)
    {
        var response = new LoginResponse
        {
            Token = StubServer.NewSecret(),
            RefreshToken = StubServer.NewSecret(),
            Expiry = DateTime.UtcNow.AddHours(1),
            UserId = user.Id,
            Email = user.Email,
            Roles = [user.Role]
        };
        AccessTokens[response.Token] = user.Id;
        RefreshTokens[response.RefreshToken] = user.Id;
        return response;
    }

    public UserDto AddUser(string email, string password, string? fullName, string role, int? companyId, int? locationId = null, string? phone = null)
    {
        var user = new UserDto { Id = NextId(), Email = email, FullName = fullName, Phone = phone, Role = role, CompanyId = companyId, LocationId = locationId };
        Users[user.Id] = user;
        Passwords[user.Id] = password;
        return user;
    }

    public bool EmailTaken(string email) => Users.Values.Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
}

internal class AgentRecord
{
    public int Id { get; init; }
    public int OwnerUserId { get; set; }
    public Guid AppInstanceId { get; init; }
    public string MachineName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public int? LocationId { get; set; }
    public DateTime? LastSeenAt { get; set; }
    public List<ZaltaRo.Contracts.Requests.SendAgentCommandRequest> Commands { get; } = new();
}

internal class CompanyRecord
{
    public int Id { get; init; }
    public string Name { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
}

internal class LocationRecord
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string Name { get; set; } = string.Empty;
    public string? Address { get; set; }
    public bool IsDefault { get; set; }
    public HashSet<int> Managers { get; } = new();
    public HashSet<int> Users { get; } = new();
}
