/*
 * User records in three sizes: the full signed-in user, an admin list item with company name and
 * active flag, and a search result with id, email and name.
 */
namespace ZaltaRo.Contracts.Dtos;

/// <summary>
/// The signed-in user as api/user/me returns it; Role is the role name from RoleNames.
/// </summary>
public class UserDto
{
    public int Id { get; set; }
    public string Email { get; set; } = string.Empty;
    public string? FullName { get; set; }
    public string? Phone { get; set; }
    public string Role { get; set; } = string.Empty;
    public string? Department { get; set; }
    public string? Position { get; set; }
    /// <summary>
    /// Both ids are nullable, so a user may lack a company or a location.
    /// </summary>
    public int? CompanyId { get; set; }
    public int? LocationId { get; set; }
}

public class AdminUserListItemDto
{
    public int Id { get; set; }
    public string Email { get; set; } = string.Empty;
    public string? FullName { get; set; }
    public string Role { get; set; } = string.Empty;
    public int? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    /// <summary>
    /// Defaults to true when the value is missing from the input.
    /// </summary>
    public bool IsActive { get; set; } = true;
}

public class UserSearchResultDto
{
    public int Id { get; set; }
    public string Email { get; set; } = string.Empty;
    public string? FullName { get; set; }
}
