/*
 * Immutable records for the results of identity operations and of a login.
 */
namespace ZaltaRo.Contracts.Models;

public record IdentityResult(bool Succeeded, string[] Errors, int UserId);
public record LoginResult(string Token, string RefreshToken, DateTime Expiry, int UserId, string Email, string[] Roles);
