namespace ZaltaRo.Contracts.Requests;

public class RegisterRequest
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string? FullName { get; set; }
    public string? Phone { get; set; }
}

public class LoginRequest
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public ClientType ClientType { get; set; }
    /// <summary>Set by the desktop agent, so its refresh tokens are bound to this installation.</summary>
    public Guid? AppInstanceId { get; set; }
}

/// <summary>Registers a desktop agent installation for the signed-in user.</summary>
public class RegisterDesktopRequest
{
    public Guid AppInstanceId { get; set; }
    public string MachineName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public int? LocationId { get; set; }
}

/// <summary>Self-registration of a director together with a new company.</summary>
public class RegisterDirectorRequest
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string? FullName { get; set; }
    public string CompanyName { get; set; } = string.Empty;
}

public class AcceptInviteRequest
{
    public string Token { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string? FullName { get; set; }
}

public class AdminUpdateUserRequest
{
    public string? FullName { get; set; }
    public string? Phone { get; set; }
    public string? Department { get; set; }
    public string? Position { get; set; }
}
