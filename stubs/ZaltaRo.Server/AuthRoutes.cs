// Stand-in for the ZaltaRo back-end server: sign-in, current user, API keys and user administration.
using ZaltaRo.Contracts.Authorization;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;
using ZaltaRo.Contracts.Validation;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    private static void MapAuth(WebApplication app, Store db)
    {
        app.MapPost("api/auth/register", (RegisterRequest request) =>
        {
            if (PasswordRequirements.GetValidationError(request.Password) is { } error) return Bad(error);
            if (db.EmailTaken(request.Email)) return Bad("Email is already registered.");
            return Ok(db.AddUser(request.Email, request.Password, request.FullName, RoleNames.User, null, phone: PhoneNumberFormat.NormalizeOrNull(request.Phone)));
        });

        app.MapPost("api/auth/login", (LoginRequest request) =>
        {
            var user = db.Users.Values.FirstOrDefault(u => string.Equals(u.Email, request.Email, StringComparison.OrdinalIgnoreCase));
            return user != null && db.Passwords[user.Id] == request.Password ? Results.Ok(db.IssueTokens(user)) : Unauthorized();
        });

        IResult Refresh(string refreshToken)
        {
            if (!db.RefreshTokens.Remove(refreshToken, out var userId) || !db.Users.TryGetValue(userId, out var user)) return Unauthorized();
            return Results.Ok(db.IssueTokens(user));
        }
        app.MapPost("api/auth/refresh", (RefreshTokenRequest request) => Refresh(request.RefreshToken));
        app.MapPost("api/agent/refresh", (AgentRefreshRequest request) =>
            db.Agents.ContainsKey(request.AppInstanceId) ? Refresh(request.RefreshToken) : Unauthorized());

        app.MapPost("api/auth/web-bridge", (HttpContext context) =>
        {
            if (db.Caller(context) is not { } user) return Unauthorized();
            var code = NewSecret();
            db.WebBridgeCodes[code] = user.Id;
            return Results.Ok(new WebBridgeCodeResponse { Code = code });
        });
        app.MapGet("api/auth/web-bridge", (string code) =>
            db.WebBridgeCodes.Remove(code, out var userId) ? Results.Ok(db.IssueTokens(db.Users[userId])) : Unauthorized());

        app.MapGet("api/user/me", (HttpContext context) => db.Caller(context) is { } user ? Results.Ok(user) : Unauthorized());

        app.MapGet("api/user/api-keys", (HttpContext context) =>
            db.Caller(context) is { } user ? Results.Ok(db.ApiKeys.Values.Where(k => k.UserId == user.Id).Select(k => k.Key).ToList()) : Unauthorized());
        app.MapGet("api/user/api-keys/{id:int}", (int id, HttpContext context) =>
            db.ApiKeys.TryGetValue(id, out var key) && key.UserId == db.Caller(context)?.Id ? Results.Ok(key.Key) : Missing("API key"));
        app.MapPost("api/user/api-keys", (CreateUserApiKeyRequest request, HttpContext context) =>
        {
            if (db.Caller(context) is not { } user) return Unauthorized();
            var secret = "zr_" + NewSecret();
            var key = new UserApiKeyDto { Id = db.NextId(), Name = request.Name, KeyPrefix = secret[..8], Permissions = request.Permissions, CreatedAt = DateTime.UtcNow };
            db.ApiKeys[key.Id] = (user.Id, key, secret);
            return Results.Ok(new CreateUserApiKeyResultDto { Key = key, ApiKey = secret });
        });
        app.MapDelete("api/user/api-keys/{id:int}", (int id, HttpContext context) =>
            db.ApiKeys.TryGetValue(id, out var key) && key.UserId == db.Caller(context)?.Id && db.ApiKeys.Remove(id) ? Ok(true) : Missing("API key"));

        // User administration
        app.MapGet("api/admin/users", (int? pageNumber, int? pageSize) => Results.Ok(Page(db.Users.Values.Select(u => new AdminUserListItemDto
        {
            Id = u.Id, Email = u.Email, FullName = u.FullName, Role = u.Role, CompanyId = u.CompanyId,
            CompanyName = u.CompanyId is { } c && db.Companies.TryGetValue(c, out var company) ? company.Name : null
        }), pageNumber, pageSize ?? 20)));
        app.MapGet("api/admin/users/search", (string q, int? limit) => Ok<IReadOnlyList<UserSearchResultDto>>(db.Users.Values
            .Where(u => u.Email.Contains(q, StringComparison.OrdinalIgnoreCase) || (u.FullName?.Contains(q, StringComparison.OrdinalIgnoreCase) ?? false))
            .Take(limit ?? 20).Select(u => new UserSearchResultDto { Id = u.Id, Email = u.Email, FullName = u.FullName }).ToList()));
        app.MapPut("api/admin/users/{id:int}/role", (int id, AssignUserRoleRequest request) =>
        {
            if (!RoleNames.AssignableByAdmin.Contains(request.Role)) return Bad($"Role '{request.Role}' cannot be assigned.");
            if (!db.Users.TryGetValue(id, out var user)) return Missing("User");
            user.Role = request.Role;
            return Ok(true);
        });
        app.MapPut("api/admin/users/{id:int}", (int id, AdminUpdateUserRequest request) =>
        {
            if (!db.Users.TryGetValue(id, out var user)) return Missing("User");
            (user.FullName, user.Phone, user.Department, user.Position) = (request.FullName, request.Phone, request.Department, request.Position);
            return Ok(true);
        });
        app.MapPut("api/admin/users/{id:int}/password", (int id, AdminSetUserPasswordRequest request) =>
        {
            if (PasswordRequirements.GetValidationError(request.NewPassword) is { } error) return Bad(error);
            if (!db.Users.ContainsKey(id)) return Missing("User");
            db.Passwords[id] = request.NewPassword;
            return Ok(true);
        });
        app.MapDelete("api/admin/users/{id:int}", (int id) => Done(db.Users.Remove(id), "User"));
    }
}
