using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient;

/// <summary>
/// Three scopes: SuperAdmin calls take an explicit companyId, Director calls under api/org act on
/// the caller's own company, and the public preview needs only the token.
/// </summary>
public interface IOrganizationClient
{
    // ===== Companies =====

    /// <summary>
    /// Gets all companies
    /// </summary>
    Task<Result<IReadOnlyList<CompanyListItemDto>>> GetCompanies(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets company by ID with users
    /// </summary>
    Task<Result<CompanyDetailDto>> GetCompany(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Creates a new company
    /// </summary>
    Task<Result<CompanyDto>> CreateCompany(CreateCompanyRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates a company
    /// </summary>
    Task<Result<bool>> UpdateCompany(int id, UpdateCompanyRequest request, CancellationToken cancellationToken = default);

    // ===== Company users (superadmin-scoped) =====

    /// <summary>
    /// Gets users of a specific company
    /// </summary>
    Task<Result<IReadOnlyList<CompanyUserListItemDto>>> GetCompanyUsers(int companyId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Creates a new director for a specific company
    /// </summary>
    Task<Result<UserDto>> CreateCompanyUser(int companyId, CreateCompanyUserRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Promotes the user to Director of this company.
    /// </summary>
    Task<Result<bool>> AssignDirector(int companyId, AssignCompanyDirectorRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Creates an invitation for a specific company
    /// </summary>
    Task<Result<CreateInvitationResultDto>> CreateCompanyInvitation(int companyId, CreateUserInvitationRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Reissues (cancel + new) an invitation for a specific company
    /// </summary>
    Task<Result<CreateInvitationResultDto>> ReissueCompanyInvitation(int companyId, int invitationId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets invitations for a specific company
    /// </summary>
    Task<Result<IReadOnlyList<UserInvitationDto>>> GetCompanyInvitations(int companyId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Deletes a user from a specific company
    /// </summary>
    Task<Result<bool>> RemoveCompanyUser(int companyId, int userId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Transfers a user to another company (global role only). Target newbie = accept invitation in place.
    /// </summary>
    Task<Result<bool>> TransferCompanyUser(int companyId, int userId, TransferCompanyUserRequest request, CancellationToken cancellationToken = default);

    // ===== Own organization (Director context) =====

    /// <summary>GET api/org/me — company of the current director.</summary>
    Task<Result<CompanyDetailDto>> GetOrgMe(CancellationToken cancellationToken = default);

    /// <summary>GET api/org/users — users of the current director's company.</summary>
    Task<Result<IReadOnlyList<CompanyUserListItemDto>>> GetOrgUsers(CancellationToken cancellationToken = default);

    /// <summary>POST api/org/users — create an operator in the current director's company.</summary>
    Task<Result<UserDto>> CreateOrgUser(CreateCompanyUserRequest request, CancellationToken cancellationToken = default);

    /// <summary>PUT api/org/settings — update the current director's company (directly, no approval).</summary>
    Task<Result<bool>> UpdateOrgSettings(UpdateCompanyRequest request, CancellationToken cancellationToken = default);

    /// <summary>DELETE api/org/users/{userId} — remove an operator from the director's company (blocked if they own locations).</summary>
    Task<Result<bool>> RemoveOrgUser(int userId, CancellationToken cancellationToken = default);

    /// <summary>POST api/org/leave — the calling director leaves and deletes their company + locations.</summary>
    Task<Result<bool>> LeaveCompany(CancellationToken cancellationToken = default);

    // ===== Locations =====

    Task<Result<IReadOnlyList<LocationDto>>> GetLocations(int? companyId = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Creation needs a companyId, while update, delete and default act on the location id alone.
    /// </summary>
    Task<Result<LocationDto>> CreateLocation(int companyId, CreateLocationRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// The owning company comes from the stored location, not from the request.
    /// </summary>
    Task<Result<bool>> UpdateLocation(int id, UpdateLocationRequest request, CancellationToken cancellationToken = default);
    Task<Result<bool>> DeleteLocation(int id, CancellationToken cancellationToken = default);
    /// <summary>
    /// Marks one location as the default one.
    /// </summary>
    Task<Result<bool>> SetDefaultLocation(int locationId, CancellationToken cancellationToken = default);

    /// <summary>GET api/org/locations/{locationId}/managers — managers of the location.</summary>
    Task<Result<IReadOnlyList<LocationManagerSummaryDto>>> GetLocationManagers(int locationId, CancellationToken cancellationToken = default);

    /// <summary>POST api/org/locations/{locationId}/managers — assigns a manager of the location.</summary>
    Task<Result<bool>> AssignLocationManager(int locationId, AssignLocationManagerRequest request, CancellationToken cancellationToken = default);

    /// <summary>DELETE api/org/locations/{locationId}/managers/{userId} — removes a manager of the location.</summary>
    Task<Result<bool>> RemoveLocationManager(int locationId, int userId, CancellationToken cancellationToken = default);

    /// <summary>GET api/org/locations/{locationId}/users — employees of the location (Operators).</summary>
    Task<Result<IReadOnlyList<LocationUserSummaryDto>>> GetLocationUsers(int locationId, CancellationToken cancellationToken = default);

    /// <summary>POST api/org/locations/{locationId}/users — assigns an employee (Operator) to the location.</summary>
    Task<Result<bool>> AssignLocationUser(int locationId, AssignLocationUserRequest request, CancellationToken cancellationToken = default);

    /// <summary>DELETE api/org/locations/{locationId}/users/{userId} — removes a location employee (not a manager).</summary>
    Task<Result<bool>> RemoveLocationUser(int locationId, int userId, CancellationToken cancellationToken = default);

    // ===== Invitations (director) =====

    Task<Result<CreateInvitationResultDto>> CreateInvitation(CreateUserInvitationRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Reissues (cancel + new) an invitation.
    /// </summary>
    Task<Result<CreateInvitationResultDto>> ReissueInvitation(int invitationId, CancellationToken cancellationToken = default);
    /// <summary>
    /// Returns the invitations of the director's own company; the SuperAdmin overload takes a
    /// companyId.
    /// </summary>
    Task<Result<IReadOnlyList<UserInvitationDto>>> GetInvitations(CancellationToken cancellationToken = default);
    /// <summary>
    /// Registration and invite acceptance return the created user.
    /// </summary>
    Task<Result<UserDto>> RegisterDirector(RegisterDirectorRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// The token sits inside the request body here, while GetInvitePreview takes it as a bare
    /// string.
    /// </summary>
    Task<Result<UserDto>> AcceptInvite(AcceptInviteRequest request, CancellationToken cancellationToken = default);

    // ===== Public =====

    Task<Result<InvitePreviewDto>> GetInvitePreview(string token, CancellationToken cancellationToken = default);
}
