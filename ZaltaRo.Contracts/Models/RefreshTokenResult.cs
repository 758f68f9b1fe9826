/*
 * Holds an issued access token and refresh token, each with its own expiry time. The identity user
 * id is optional in the constructor and is 0 when it is omitted.
 */
namespace ZaltaRo.Contracts.Models;
public class RefreshTokenResult
{
    public string Token { get; set; }
    public string RefreshToken { get; set; }
    public DateTime Expiry { get; set; }
    public DateTime RefreshTokenExpiry { get; set; }

    public int IdentityUserId { get; set; }

    public RefreshTokenResult(string token, string refreshToken, DateTime expiry, DateTime refreshTokenExpiry, int identityUserId = 0)
    {
        Token = token;
        RefreshToken = refreshToken;
        Expiry = expiry;
        RefreshTokenExpiry = refreshTokenExpiry;
        IdentityUserId = identityUserId;
    }
}
