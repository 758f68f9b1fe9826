/*
 * Body for a token refresh that carries only the token, without AppInstanceId.
 */
namespace ZaltaRo.Contracts.Requests;

public class RefreshTokenRequest
{
    public string RefreshToken { get; set; } = string.Empty;
}
