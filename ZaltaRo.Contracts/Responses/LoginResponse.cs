namespace ZaltaRo.Contracts.Responses;

/// <summary>
/// Tokens from login, refresh and the web bridge; Expiry is the access token's.
/// </summary>
public class LoginResponse
{
    public string Token { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
    public DateTime Expiry { get; set; }
    public int UserId { get; set; }
    public string Email { get; set; } = string.Empty;
    public string[] Roles { get; set; } = [];
}
