// Stand-in for the ZaltaRo back-end server: companies, locations, invitations and the director's own organisation.
using ZaltaRo.Contracts.Authorization;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Validation;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    private static LocationDto ToLocation(LocationRecord l) =>
        new() { Id = l.Id, CompanyId = l.CompanyId, Name = l.Name, Address = l.Address, IsDefault = l.IsDefault };

    private static void MapOrganization(WebApplication app, Store db)
    {
        List<CompanyUserListItemDto> CompanyUsers(int companyId) => db.Users.Values.Where(u => u.CompanyId == companyId)
            .Select(u => new CompanyUserListItemDto { Id = u.Id, Email = u.Email, FullName = u.FullName, Role = u.Role, LocationId = u.LocationId }).ToList();
        IResult Detail(int companyId) => db.Companies.TryGetValue(companyId, out var c) ? Ok(new CompanyDetailDto
        {
            Id = c.Id, Name = c.Name, IsActive = c.IsActive, CreatedAt = c.CreatedAt, Users = CompanyUsers(c.Id),
            Locations = db.Locations.Values.Where(l => l.CompanyId == c.Id).Select(ToLocation).ToList()
        }) : Missing("Company");
        IResult CreateUser(int companyId, CreateCompanyUserRequest r, string role)
        {
            if (!db.Companies.ContainsKey(companyId)) return Missing("Company");
            if (PasswordRequirements.GetValidationError(r.Password) is { } error) return Bad(error);
            if (db.EmailTaken(r.Email)) return Bad("Email is already registered.");
            return Ok(db.AddUser(r.Email, r.Password, r.FullName, role, companyId, r.LocationId));
        }
        IResult Invite(int companyId, string email, int? locationId)
        {
            if (!db.Companies.ContainsKey(companyId)) return Missing("Company");
            var invitation = new UserInvitationDto { Id = db.NextId(), CompanyId = companyId, LocationId = locationId, Email = email, ExpiresAt = DateTime.UtcNow.AddDays(7) };
            var token = NewSecret();
            db.Invitations[invitation.Id] = (invitation, token);
            return Ok(new CreateInvitationResultDto { Invitation = invitation, Token = token });
        }
        IResult Reissue(int companyId, int invitationId) =>
            db.Invitations.TryGetValue(invitationId, out var old) && old.Invitation.CompanyId == companyId && db.Invitations.Remove(invitationId)
                ? Invite(companyId, old.Invitation.Email, old.Invitation.LocationId) : Missing("Invitation");
        IResult Invitations(int companyId) => Ok<IReadOnlyList<UserInvitationDto>>(db.Invitations.Values.Select(i => i.Invitation).Where(i => i.CompanyId == companyId).ToList());
        IResult RemoveUser(int companyId, int userId)
        {
            if (!db.Users.TryGetValue(userId, out var user) || user.CompanyId != companyId) return Missing("User");
            (user.CompanyId, user.LocationId) = (null, null);
            foreach (var location in db.Locations.Values) location.Users.Remove(userId);
            return Ok(true);
        }
        LocationRecord? Location(int id) => db.Locations.GetValueOrDefault(id);
        IResult WithCompany(HttpContext context, Func<UserDto, int, IResult> action) =>
            db.Caller(context) is not { } user ? Unauthorized() : user.CompanyId is { } companyId ? action(user, companyId) : Missing("Company");
        List<T> People<T>(IEnumerable<int> ids, Func<UserDto, T> map) => ids.Where(db.Users.ContainsKey).Select(id => map(db.Users[id])).ToList();

        // Platform (SuperAdmin) scope
        app.MapGet("api/admin/companies", () => Ok<IReadOnlyList<CompanyListItemDto>>(db.Companies.Values.Select(c =>
        {
            var director = db.Users.Values.FirstOrDefault(u => u.CompanyId == c.Id && u.Role == RoleNames.Director);
            return new CompanyListItemDto { Id = c.Id, Name = c.Name, IsActive = c.IsActive, CreatedAt = c.CreatedAt, DirectorEmail = director?.Email, DirectorFullName = director?.FullName };
        }).ToList()));
        app.MapGet("api/admin/companies/{id:int}", (int id) => Detail(id));
        app.MapPost("api/admin/companies", (CreateCompanyRequest r) =>
        {
            var c = Add(db, db.Companies, id => new CompanyRecord { Id = id, Name = r.Name });
            return Ok(new CompanyDto { Id = c.Id, Name = c.Name, IsActive = c.IsActive, CreatedAt = c.CreatedAt });
        });
        app.MapPut("api/admin/companies/{id:int}", (int id, UpdateCompanyRequest r) => Edit(db.Companies, id, "Company", c => (c.Name, c.IsActive) = (r.Name, r.IsActive)));
        app.MapGet("api/admin/companies/{companyId:int}/users", (int companyId) =>
            db.Companies.ContainsKey(companyId) ? Ok<IReadOnlyList<CompanyUserListItemDto>>(CompanyUsers(companyId)) : Missing("Company"));
        app.MapPost("api/admin/companies/{companyId:int}/users", (int companyId, CreateCompanyUserRequest r) => CreateUser(companyId, r, RoleNames.Director));
        app.MapPost("api/admin/companies/{companyId:int}/director", (int companyId, AssignCompanyDirectorRequest r) =>
            !db.Companies.ContainsKey(companyId) ? Missing("Company") : Edit(db.Users, r.UserId, "User", u => (u.CompanyId, u.Role) = (companyId, RoleNames.Director)));
        app.MapPost("api/admin/companies/{companyId:int}/invitations", (int companyId, CreateUserInvitationRequest r) => Invite(companyId, r.Email, r.LocationId));
        app.MapPost("api/admin/companies/{companyId:int}/invitations/{invitationId:int}/reissue", (int companyId, int invitationId) => Reissue(companyId, invitationId));
        app.MapGet("api/admin/companies/{companyId:int}/invitations", (int companyId) => Invitations(companyId));
        app.MapDelete("api/admin/companies/{companyId:int}/users/{userId:int}", (int companyId, int userId) => RemoveUser(companyId, userId));
        app.MapPost("api/admin/companies/{companyId:int}/users/{userId:int}/transfer", (int companyId, int userId, TransferCompanyUserRequest r) =>
        {
            if (!db.Users.TryGetValue(userId, out var user) || user.CompanyId != companyId) return Missing("User");
            var target = r.TargetLocationId is { } l ? Location(l)?.CompanyId : r.TargetCompanyId;
            if (target == null || !db.Companies.ContainsKey(target.Value)) return Missing("Target company");
            (user.CompanyId, user.LocationId) = (target, r.TargetLocationId);
            return Ok(true);
        });

        // Director scope (the caller's own company)
        app.MapGet("api/org/me", (HttpContext context) => WithCompany(context, (_, companyId) => Detail(companyId)));
        app.MapGet("api/org/users", (HttpContext context) => WithCompany(context, (_, companyId) => Ok<IReadOnlyList<CompanyUserListItemDto>>(CompanyUsers(companyId))));
        app.MapPost("api/org/users", (CreateCompanyUserRequest r, HttpContext context) => WithCompany(context, (_, companyId) => CreateUser(companyId, r, RoleNames.User)));
        app.MapPut("api/org/settings", (UpdateCompanyRequest r, HttpContext context) =>
            WithCompany(context, (_, companyId) => Edit(db.Companies, companyId, "Company", c => (c.Name, c.IsActive) = (r.Name, r.IsActive))));
        app.MapDelete("api/org/users/{userId:int}", (int userId, HttpContext context) => WithCompany(context, (_, companyId) => RemoveUser(companyId, userId)));
        app.MapPost("api/org/leave", (HttpContext context) => WithCompany(context, (user, companyId) =>
        {
            foreach (var location in db.Locations.Values.Where(l => l.CompanyId == companyId).ToList()) db.Locations.Remove(location.Id);
            foreach (var member in db.Users.Values.Where(u => u.CompanyId == companyId)) (member.CompanyId, member.LocationId) = (null, null);
            db.Companies.Remove(companyId);
            user.Role = RoleNames.User;
            return Ok(true);
        }));
        app.MapPost("api/org/invitations", (CreateUserInvitationRequest r, HttpContext context) => WithCompany(context, (_, companyId) => Invite(companyId, r.Email, r.LocationId)));
        app.MapPost("api/org/invitations/{invitationId:int}/reissue", (int invitationId, HttpContext context) => WithCompany(context, (_, companyId) => Reissue(companyId, invitationId)));
        app.MapGet("api/org/invitations", (HttpContext context) => WithCompany(context, (_, companyId) => Invitations(companyId)));

        // Locations
        app.MapGet("api/org/locations", (int? companyId, HttpContext context) =>
        {
            var company = companyId ?? db.Caller(context)?.CompanyId;
            return company == null ? Missing("Company") : Ok<IReadOnlyList<LocationDto>>(db.Locations.Values.Where(l => l.CompanyId == company).Select(ToLocation).ToList());
        });
        app.MapPost("api/org/locations", (int companyId, CreateLocationRequest r) =>
        {
            if (!db.Companies.ContainsKey(companyId)) return Missing("Company");
            var first = !db.Locations.Values.Any(l => l.CompanyId == companyId);
            return Ok(ToLocation(Add(db, db.Locations, id => new LocationRecord { Id = id, CompanyId = companyId, Name = r.Name, Address = r.Address, IsDefault = first })));
        });
        app.MapPut("api/org/locations/{id:int}", (int id, UpdateLocationRequest r) => Edit(db.Locations, id, "Location", l => (l.Name, l.Address) = (r.Name, r.Address)));
        app.MapDelete("api/org/locations/{id:int}", (int id) => Done(db.Locations.Remove(id), "Location"));
        app.MapPut("api/org/locations/{locationId:int}/default", (int locationId) =>
        {
            if (Location(locationId) is not { } location) return Missing("Location");
            foreach (var l in db.Locations.Values.Where(l => l.CompanyId == location.CompanyId)) l.IsDefault = l.Id == locationId;
            return Ok(true);
        });
        IResult Member(int locationId, int userId, Func<LocationRecord, HashSet<int>> set, bool add)
        {
            if (Location(locationId) is not { } location) return Missing("Location");
            if (!db.Users.TryGetValue(userId, out var user) || user.CompanyId != location.CompanyId) return Missing("User");
            return add ? Ok(set(location).Add(userId) || true) : Done(set(location).Remove(userId), "User");
        }
        app.MapGet("api/org/locations/{locationId:int}/managers", (int locationId) => Location(locationId) is not { } l ? Missing("Location")
            : Ok<IReadOnlyList<LocationManagerSummaryDto>>(People(l.Managers, u => new LocationManagerSummaryDto { UserId = u.Id, Email = u.Email, FullName = u.FullName })));
        app.MapPost("api/org/locations/{locationId:int}/managers", (int locationId, AssignLocationManagerRequest r) => Member(locationId, r.UserId, l => l.Managers, true));
        app.MapDelete("api/org/locations/{locationId:int}/managers/{userId:int}", (int locationId, int userId) => Member(locationId, userId, l => l.Managers, false));
        app.MapGet("api/org/locations/{locationId:int}/users", (int locationId) => Location(locationId) is not { } l ? Missing("Location")
            : Ok<IReadOnlyList<LocationUserSummaryDto>>(People(l.Users, u => new LocationUserSummaryDto { UserId = u.Id, Email = u.Email, FullName = u.FullName })));
        app.MapPost("api/org/locations/{locationId:int}/users", (int locationId, AssignLocationUserRequest r) => Member(locationId, r.UserId, l => l.Users, true));
        app.MapDelete("api/org/locations/{locationId:int}/users/{userId:int}", (int locationId, int userId) => Member(locationId, userId, l => l.Users, false));

        // Public registration
        app.MapPost("api/auth/register-director", (RegisterDirectorRequest r) =>
        {
            if (PasswordRequirements.GetValidationError(r.Password) is { } error) return Bad(error);
            if (db.EmailTaken(r.Email)) return Bad("Email is already registered.");
            var company = Add(db, db.Companies, id => new CompanyRecord { Id = id, Name = r.CompanyName });
            return Ok(db.AddUser(r.Email, r.Password, r.FullName, RoleNames.Director, company.Id));
        });
        (UserInvitationDto Invitation, string Token)? Pending(string token) =>
            db.Invitations.Values.Where(i => i.Token == token && i.Invitation.AcceptedAt == null && i.Invitation.ExpiresAt > DateTime.UtcNow)
                .Select(i => ((UserInvitationDto, string)?)i).FirstOrDefault();
        app.MapGet("api/auth/invite-preview", (string token) => Pending(token) is { } i
            ? Ok(new InvitePreviewDto { Email = i.Invitation.Email, CompanyName = db.Companies.GetValueOrDefault(i.Invitation.CompanyId)?.Name })
            : Missing("Invitation"));
        app.MapPost("api/auth/accept-invite", (AcceptInviteRequest r) =>
        {
            if (Pending(r.Token) is not { } pending) return Missing("Invitation");
            if (PasswordRequirements.GetValidationError(r.Password) is { } error) return Bad(error);
            var i = pending.Invitation;
            if (db.EmailTaken(i.Email)) return Bad("Email is already registered.");
            db.Invitations[i.Id] = (new UserInvitationDto
                { Id = i.Id, CompanyId = i.CompanyId, LocationId = i.LocationId, Email = i.Email, ExpiresAt = i.ExpiresAt, AcceptedAt = DateTime.UtcNow }, pending.Token);
            var user = db.AddUser(i.Email, r.Password, r.FullName, RoleNames.User, i.CompanyId, i.LocationId);
            if (i.LocationId is { } l) Location(l)?.Users.Add(user.Id);
            return Ok(user);
        });
    }
}
