/*
 * Manages the agent's sign-in state on top of the server clients and a secure token store.
 * LoginAsync and a successful explicit refresh both go through SaveAsync, which stores the tokens,
 * drops the cached user and marks the service authenticated. LogoutAsync only clears the store and
 * the local state. HasCurrentBearerAsync decides whether a usable bearer exists: it checks the
 * stored expiry first and refreshes only as a fallback. GetCachedUserAsync fetches the current
 * user once per sign-in.
 */
using AppClient;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;

namespace ZaltaRo.Agent.Services.Auth
{
    /// <summary>Signs the agent in and out and keeps its tokens in the secure storage.</summary>
    public sealed class AuthService : IAuthService
    {
        private readonly IAuthClient _authClient;
        private readonly IAgentClient _agentClient;
        private readonly IUsersClient _usersClient;
        private readonly ISecureTokenStorage _storage;
        private readonly AgentHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Current user from the server; reset to null whenever new tokens are saved or on logout,
        /// so the next read fetches it again.
        /// </summary>
        private UserDto? _cachedUser;

        public AuthService(IAuthClient authClient, IAgentClient agentClient, IUsersClient usersClient, ISecureTokenStorage storage, AgentHttpClientFactory httpClientFactory)
        {
            _authClient = authClient;
            _agentClient = agentClient;
            _usersClient = usersClient;
            _storage = storage;
            _httpClientFactory = httpClientFactory;
        }

        public bool IsAuthenticated { get; private set; }

        /// <summary>Throws UnauthorizedAccessException when the server refuses the credentials.</summary>
        public async Task<LoginResult> LoginAsync(string email, string password, CancellationToken cancellationToken = default)
        {
            // The app instance id comes from the store, created there on first use, and is sent
            // both here and with each refresh.
            var response = await _authClient.Login(new LoginRequest
            {
                Email = email,
                Password = password,
                ClientType = ClientType.Agent,
                AppInstanceId = await _storage.GetOrCreateAppInstanceIdAsync(cancellationToken),
            });
            // A null response, or one with a null or empty token, counts as refused credentials.
            if (response is not { Token.Length: > 0 })
                throw new UnauthorizedAccessException("Сервер не принял эл. почту или пароль.");
            await SaveAsync(response, cancellationToken);
            return new LoginResult(response.Token, response.RefreshToken, response.Expiry, response.UserId, response.Email, response.Roles);
        }

        public async Task LogoutAsync(CancellationToken cancellationToken = default)
        {
            await _storage.ClearAsync(cancellationToken);
            _cachedUser = null;
            IsAuthenticated = false;
        }

        public async Task<bool> RefreshTokenAsync(CancellationToken cancellationToken = default)
        {
            var refreshToken = await _storage.GetRefreshTokenAsync(cancellationToken);
            // Without a stored refresh token no renewal is attempted.
            if (string.IsNullOrEmpty(refreshToken)) return false;
            // The client factory renews an expired token before every request, the one below included,
            // which would then send the refresh token it has just spent: a renewal it makes counts.
            await _httpClientFactory.GetValidAccessTokenAsync(cancellationToken);
            // True both when the factory has just renewed the token and when the stored one had
            // not expired yet; only an expired token the factory did not renew falls through to
            // the explicit refresh.
            if (await _storage.GetAccessTokenExpiryAsync(cancellationToken) > DateTime.UtcNow) return true;
            var response = await _agentClient.Refresh(new AgentRefreshRequest
            {
                RefreshToken = refreshToken,
                AppInstanceId = await _storage.GetOrCreateAppInstanceIdAsync(cancellationToken),
            });
            // A refused refresh leaves the stored tokens and IsAuthenticated as they were.
            if (response is not { Token.Length: > 0 }) return false;
            await SaveAsync(response, cancellationToken);
            return true;
        }

        public Task<bool> HasSavedCredentialsAsync(CancellationToken cancellationToken = default) => _storage.HasSavedCredentialsAsync(cancellationToken);

        /// <summary>A stored token that has not expired, else a successful refresh.</summary>
        public async Task<bool> HasCurrentBearerAsync(CancellationToken cancellationToken = default)
        {
            var expiry = await _storage.GetAccessTokenExpiryAsync(cancellationToken);
            // Evaluated as (tokens stored and not expired) or refresh, and the refresh runs only
            // when the first part is false. Example: stored tokens expiring ten minutes from now
            // give true without any refresh.
            IsAuthenticated = await _storage.HasTokensAsync(cancellationToken) && expiry > DateTime.UtcNow
                || await RefreshTokenAsync(cancellationToken);
            return IsAuthenticated;
        }

        public async Task<UserDto?> GetCachedUserAsync(CancellationToken cancellationToken = default) =>
            _cachedUser ??= await _usersClient.GetCurrentUser(cancellationToken);

        private async Task SaveAsync(LoginResponse response, CancellationToken cancellationToken)
        {
            await _storage.SaveTokensAsync(response.Token, response.RefreshToken, response.Expiry, cancellationToken);
            _cachedUser = null;
            IsAuthenticated = true;
        }
    }
}
