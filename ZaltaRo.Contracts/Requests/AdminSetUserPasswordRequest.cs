namespace ZaltaRo.Contracts.Requests;

/// <summary>Admin/root задает новый пароль пользователю без старого пароля.</summary>
public class AdminSetUserPasswordRequest
{
    /// <summary>
    /// Checking this value against PasswordRequirements is not done in this type.
    /// </summary>
    public string NewPassword { get; set; } = string.Empty;
}
