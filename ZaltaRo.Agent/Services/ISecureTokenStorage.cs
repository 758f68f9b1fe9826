/*
 * Declares asynchronous storage of access and refresh tokens and the access token's expiry,
 * alongside device and app instance identifiers and an installation name.
 */
namespace ZaltaRo.Agent.Services
{
    public interface ISecureTokenStorage
    {
        Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default);

        Task<string?> GetRefreshTokenAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The expiry is nullable, so callers must handle a missing value.
        /// </summary>
        Task<DateTime?> GetAccessTokenExpiryAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes both tokens and the expiry together in a single call.
        /// </summary>
        Task SaveTokensAsync(string accessToken, string refreshToken, DateTime expiry, CancellationToken cancellationToken = default);

        Task ClearAsync(CancellationToken cancellationToken = default);

        Task<bool> HasTokensAsync(CancellationToken cancellationToken = default);

        Task<bool> HasSavedCredentialsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The device id may be absent, whereas the app instance id comes back as a non-nullable
        /// Guid.
        /// </summary>
        Task<Guid?> GetDeviceIdAsync(CancellationToken cancellationToken = default);

        Task<Guid> GetOrCreateAppInstanceIdAsync(CancellationToken cancellationToken = default);

        Task<string?> GetInstallationNameAsync(CancellationToken cancellationToken = default);

        Task SetInstallationNameAsync(string installationName, CancellationToken cancellationToken = default);
    }
}
