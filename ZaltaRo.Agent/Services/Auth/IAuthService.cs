using System.Threading;
using System.Threading.Tasks;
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
        /// Despite its name, this returns only whether a bearer is available, not the token itself.
        /// </summary>
        Task<bool> GetCurrentBearerAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Synchronous flag, so it reflects state from earlier async calls rather than checking
        /// storage.
        /// </summary>
        bool IsAuthenticated { get; }

        Task<UserDto?> GetCachedUserAsync(CancellationToken cancellationToken = default);
    }
}
