using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;

namespace ZaltaRo.Agent.Services.Auth
{
    public interface IAuthService
    {
        Task<LoginResult> LoginAsync(string email, string password, CancellationToken cancellationToken = default);

        Task LogoutAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns false when the refresh cannot be completed, so callers can fall back to the
        /// login flow.
        /// </summary>
        Task<bool> RefreshTokenAsync(CancellationToken cancellationToken = default);

        Task<bool> HasSavedCredentialsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Whether a bearer is available (a stored token that has not expired, else a refreshed one).
        /// </summary>
        Task<bool> HasCurrentBearerAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Synchronous flag, so it reflects state from earlier async calls rather than checking
        /// storage.
        /// </summary>
        bool IsAuthenticated { get; }

        Task<UserDto?> GetCachedUserAsync(CancellationToken cancellationToken = default);
    }
}
