namespace ZaltaRo.Contracts.Requests;

/// <summary>Назначить или снять глобальную роль пользователю.</summary>
public class AssignUserRoleRequest
{
    /// <summary>Имя глобальной роли, например "Root".</summary>
    public string Role { get; set; } = string.Empty;
}
