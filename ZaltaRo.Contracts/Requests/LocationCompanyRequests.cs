namespace ZaltaRo.Contracts.Requests;

public class CreateCompanyRequest
{
    public string Name { get; set; } = string.Empty;
}

public class UpdateCompanyRequest
{
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to true, so an update that omits the flag reactivates the company.
    /// </summary>
    public bool IsActive { get; set; } = true;
}

/// <summary>Назначить пользователя менеджером филиала.</summary>
public class AssignLocationManagerRequest
{
    public int UserId { get; set; }
}

/// <summary>Назначить пользователя оператором филиала.</summary>
public class AssignLocationUserRequest
{
    public int UserId { get; set; }
}

/// <summary>Пригласить пользователя в ЛК филиала или компании: <see cref="LocationId"/> null — приглашение в ЛК компании.</summary>
public class CreateUserInvitationRequest
{
    public string Email { get; set; } = string.Empty;

    /// <summary>
    /// Null means an invitation to the company account rather than to a branch.
    /// </summary>
    public int? LocationId { get; set; }
}

/// <summary>Назначить пользователю роль директора компании.</summary>
public class AssignCompanyDirectorRequest
{
    public int UserId { get; set; }
}

/// <summary>Перевести пользователя в другую компанию или филиал: <see cref="TargetCompanyId"/> или <see cref="TargetLocationId"/>.</summary>
public class TransferCompanyUserRequest
{
    /// <summary>
    /// Both targets are nullable; this type does not enforce which one must be set.
    /// </summary>
    public int? TargetCompanyId { get; set; }

    public int? TargetLocationId { get; set; }
}

public class CreateCompanyUserRequest
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string? FullName { get; set; }
    public int? LocationId { get; set; }
}

public class CreateLocationRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Address { get; set; }
}

public class UpdateLocationRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Address { get; set; }
}
