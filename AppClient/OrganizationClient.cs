/*
 * Maps company administration onto routes of the shared ApiClient in three groups. Admin routes
 * carry a company id in the path, org routes under api/org carry none, and auth routes cover
 * director registration, invite acceptance and invite preview. Every call passes the same six
 * arguments in order: the verb, the route, a query dictionary, a body, a fifth argument that is
 * always null here, and the cancellation token. Methods return the ApiClient task directly instead
 * of awaiting it. The trailing ! only silences a compile-time nullability warning, so nothing here
 * checks for a null response.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

public class OrganizationClient : IOrganizationClient
{
    /// <summary>
    /// The single ApiClient that every method calls; the class keeps no other state.
    /// </summary>
    private readonly ApiClient _client;

    public OrganizationClient(ApiClient client)
    {
        _client = client;
    }

    // ── Admin ──────────────────────────────────────────────────────────────────

    public Task<Result<IReadOnlyList<CompanyListItemDto>>> GetCompanies(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<CompanyListItemDto>>>(MethodEnum.Get, "api/admin/companies", null, null, null, cancellationToken)!;

    /// <summary>
    /// Shares its result type with GetOrgMe. This admin route names the company by id, while
    /// GetOrgMe names none.
    /// </summary>
    public Task<Result<CompanyDetailDto>> GetCompany(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CompanyDetailDto>>(MethodEnum.Get, $"api/admin/companies/{id}", null, null, null, cancellationToken)!;

    /// <summary>
    /// Create returns the new CompanyDto, while UpdateCompany returns only a bool result.
    /// </summary>
    public Task<Result<CompanyDto>> CreateCompany(CreateCompanyRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CompanyDto>>(MethodEnum.Post, "api/admin/companies", null, request, null, cancellationToken)!;

    /// <summary>
    /// Uses PUT with the full UpdateCompanyRequest body. No company data comes back, so a caller
    /// that needs current values must fetch them again with GetCompany.
    /// </summary>
    public Task<Result<bool>> UpdateCompany(int id, UpdateCompanyRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Put, $"api/admin/companies/{id}", null, request, null, cancellationToken)!;

    /// <summary>
    /// Returns the same CompanyUserListItemDto list as GetOrgUsers, but for the company named by
    /// companyId.
    /// </summary>
    public Task<Result<IReadOnlyList<CompanyUserListItemDto>>> GetCompanyUsers(int companyId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<CompanyUserListItemDto>>>(MethodEnum.Get, $"api/admin/companies/{companyId}/users", null, null, null, cancellationToken)!;

    /// <summary>
    /// Sends the same CreateCompanyUserRequest as CreateOrgUser; only the route differs, with the
    /// company taken from companyId here.
    /// </summary>
    public Task<Result<UserDto>> CreateCompanyUser(int companyId, CreateCompanyUserRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<UserDto>>(MethodEnum.Post, $"api/admin/companies/{companyId}/users", null, request, null, cancellationToken)!;

    /// <summary>
    /// Posts to the director sub-route with the request body. The result is only a bool, so the
    /// updated company is not returned.
    /// </summary>
    public Task<Result<bool>> AssignDirector(int companyId, AssignCompanyDirectorRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, $"api/admin/companies/{companyId}/director", null, request, null, cancellationToken)!;

    // Admin-side invitations
    public Task<Result<CreateInvitationResultDto>> CreateCompanyInvitation(int companyId, CreateUserInvitationRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CreateInvitationResultDto>>(MethodEnum.Post, $"api/admin/companies/{companyId}/invitations", null, request, null, cancellationToken)!;

    /// <summary>
    /// Reissue sends no body: the invitation is named only by invitationId in the path, scoped by
    /// companyId. The reply uses the same CreateInvitationResultDto type as creation.
    /// </summary>
    public Task<Result<CreateInvitationResultDto>> ReissueCompanyInvitation(int companyId, int invitationId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CreateInvitationResultDto>>(MethodEnum.Post, $"api/admin/companies/{companyId}/invitations/{invitationId}/reissue", null, null, null, cancellationToken)!;

    /// <summary>
    /// Admin counterpart of GetInvitations, scoped by the companyId in the path.
    /// </summary>
    public Task<Result<IReadOnlyList<UserInvitationDto>>> GetCompanyInvitations(int companyId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<UserInvitationDto>>>(MethodEnum.Get, $"api/admin/companies/{companyId}/invitations", null, null, null, cancellationToken)!;

    /// <summary>
    /// A DELETE with both ids in the path and no body. RemoveOrgUser, by contrast, sends only the
    /// user id.
    /// </summary>
    public Task<Result<bool>> RemoveCompanyUser(int companyId, int userId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Delete, $"api/admin/companies/{companyId}/users/{userId}", null, null, null, cancellationToken)!;

    /// <summary>
    /// A POST rather than a PUT. The source company and the user go in the path, and the other
    /// details go in TransferCompanyUserRequest.
    /// </summary>
    public Task<Result<bool>> TransferCompanyUser(int companyId, int userId, TransferCompanyUserRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, $"api/admin/companies/{companyId}/users/{userId}/transfer", null, request, null, cancellationToken)!;

    // ── Org ────────────────────────────────────────────────────────────────────

    public Task<Result<CompanyDetailDto>> GetOrgMe(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CompanyDetailDto>>(MethodEnum.Get, "api/org/me", null, null, null, cancellationToken)!;

    /// <summary>
    /// Same list type as GetCompanyUsers, but no company id is sent from the client.
    /// </summary>
    public Task<Result<IReadOnlyList<CompanyUserListItemDto>>> GetOrgUsers(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<CompanyUserListItemDto>>>(MethodEnum.Get, "api/org/users", null, null, null, cancellationToken)!;

    /// <summary>
    /// Reuses CreateCompanyUserRequest on the org route, so unlike CreateCompanyUser no company id
    /// is supplied.
    /// </summary>
    public Task<Result<UserDto>> CreateOrgUser(CreateCompanyUserRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<UserDto>>(MethodEnum.Post, "api/org/users", null, request, null, cancellationToken)!;

    /// <summary>
    /// Takes the same UpdateCompanyRequest as UpdateCompany, sent by PUT to api/org/settings with
    /// no id.
    /// </summary>
    public Task<Result<bool>> UpdateOrgSettings(UpdateCompanyRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Put, "api/org/settings", null, request, null, cancellationToken)!;

    /// <summary>
    /// Only the user id is in the path; the company is not named by this call.
    /// </summary>
    public Task<Result<bool>> RemoveOrgUser(int userId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Delete, $"api/org/users/{userId}", null, null, null, cancellationToken)!;

    /// <summary>
    /// A POST with no body and no query, so the route itself is the only input this method sends.
    /// </summary>
    public Task<Result<bool>> LeaveCompany(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, "api/org/leave", null, null, null, cancellationToken)!;

    // ── Locations ──────────────────────────────────────────────────────────────

    public Task<Result<IReadOnlyList<LocationDto>>> GetLocations(int? companyId = null, CancellationToken cancellationToken = default)
    {
        // A null companyId gives a null query dictionary, so no companyId parameter is passed at
        // all. A value of 7 gives a single entry with companyId set to 7.
        var q = companyId is null ? null : new Dictionary<string, object> { ["companyId"] = companyId.Value };
        // The same api/org/locations route serves both cases; only the query differs.
        return _client.Request<Dictionary<string, object>, Result<IReadOnlyList<LocationDto>>>(MethodEnum.Get, "api/org/locations", q, null, null, cancellationToken)!;
    }

    public Task<Result<LocationDto>> CreateLocation(int companyId, CreateLocationRequest request, CancellationToken cancellationToken = default)
    {
        // Here the owning company travels as a companyId query entry, not in the path as on the
        // admin routes.
        var q = new Dictionary<string, object> { ["companyId"] = companyId };
        // The only call in this class that sends both a query dictionary and a body.
        return _client.Request<Dictionary<string, object>, Result<LocationDto>>(MethodEnum.Post, "api/org/locations", q, request, null, cancellationToken)!;
    }

    /// <summary>
    /// Once created, a location is addressed by its own id, with no company id.
    /// </summary>
    public Task<Result<bool>> UpdateLocation(int id, UpdateLocationRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Put, $"api/org/locations/{id}", null, request, null, cancellationToken)!;

    public Task<Result<bool>> DeleteLocation(int id, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Delete, $"api/org/locations/{id}", null, null, null, cancellationToken)!;

    /// <summary>
    /// A PUT to the default sub-route with no body; the location id in the path is the only input.
    /// </summary>
    public Task<Result<bool>> SetDefaultLocation(int locationId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Put, $"api/org/locations/{locationId}/default", null, null, null, cancellationToken)!;

    // ── Location: Managers ─────────────────────────────────────────────────────

    public Task<Result<IReadOnlyList<LocationManagerSummaryDto>>> GetLocationManagers(int locationId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<LocationManagerSummaryDto>>>(MethodEnum.Get, $"api/org/locations/{locationId}/managers", null, null, null, cancellationToken)!;

    /// <summary>
    /// Assignment is a POST with the user in the request body, whereas RemoveLocationManager names
    /// the user in the path.
    /// </summary>
    public Task<Result<bool>> AssignLocationManager(int locationId, AssignLocationManagerRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, $"api/org/locations/{locationId}/managers", null, request, null, cancellationToken)!;

    /// <summary>
    /// A DELETE keyed by both the location id and the user id, with no body.
    /// </summary>
    public Task<Result<bool>> RemoveLocationManager(int locationId, int userId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Delete, $"api/org/locations/{locationId}/managers/{userId}", null, null, null, cancellationToken)!;

    // ── Location: Users ────────────────────────────────────────────────────────

    public Task<Result<IReadOnlyList<LocationUserSummaryDto>>> GetLocationUsers(int locationId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<LocationUserSummaryDto>>>(MethodEnum.Get, $"api/org/locations/{locationId}/users", null, null, null, cancellationToken)!;

    /// <summary>
    /// Follows the same pattern as AssignLocationManager, but on the users sub-route and with its
    /// own request type.
    /// </summary>
    public Task<Result<bool>> AssignLocationUser(int locationId, AssignLocationUserRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Post, $"api/org/locations/{locationId}/users", null, request, null, cancellationToken)!;

    /// <summary>
    /// Mirrors RemoveLocationManager on the users sub-route.
    /// </summary>
    public Task<Result<bool>> RemoveLocationUser(int locationId, int userId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Delete, $"api/org/locations/{locationId}/users/{userId}", null, null, null, cancellationToken)!;

    // ── Invitations ────────────────────────────────────────────────────────────

    public Task<Result<CreateInvitationResultDto>> CreateInvitation(CreateUserInvitationRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CreateInvitationResultDto>>(MethodEnum.Post, "api/org/invitations", null, request, null, cancellationToken)!;

    /// <summary>
    /// Org counterpart of ReissueCompanyInvitation: no body, and only the invitation id in the
    /// path.
    /// </summary>
    public Task<Result<CreateInvitationResultDto>> ReissueInvitation(int invitationId, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<CreateInvitationResultDto>>(MethodEnum.Post, $"api/org/invitations/{invitationId}/reissue", null, null, null, cancellationToken)!;

    /// <summary>
    /// Same result type as GetCompanyInvitations, with no company id sent.
    /// </summary>
    public Task<Result<IReadOnlyList<UserInvitationDto>>> GetInvitations(CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<IReadOnlyList<UserInvitationDto>>>(MethodEnum.Get, "api/org/invitations", null, null, null, cancellationToken)!;

    // ── Registration / Accept-invite (Auth area) ───────────────────────────────

    public Task<Result<UserDto>> RegisterDirector(RegisterDirectorRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<UserDto>>(MethodEnum.Post, "api/auth/register-director", null, request, null, cancellationToken)!;

    /// <summary>
    /// Returns a UserDto, as RegisterDirector does, for the account tied to the accepted invite.
    /// </summary>
    public Task<Result<UserDto>> AcceptInvite(AcceptInviteRequest request, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<UserDto>>(MethodEnum.Post, "api/auth/accept-invite", null, request, null, cancellationToken)!;

    /// <summary>
    /// The token goes in the query dictionary rather than the path. It is passed exactly as given,
    /// with no null or empty check here.
    /// </summary>
    public Task<Result<InvitePreviewDto>> GetInvitePreview(string token, CancellationToken cancellationToken = default)
        => _client.Request<Dictionary<string, object>, Result<InvitePreviewDto>>(MethodEnum.Get, "api/auth/invite-preview", new Dictionary<string, object> { ["token"] = token }, null, null, cancellationToken)!;
}
