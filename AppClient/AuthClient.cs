/*
 * Wraps the user authentication endpoints: registration, password login, token refresh and a
 * two-step web bridge. CreateWebBridge POSTs with no body to "api/auth/web-bridge", and
 * ExchangeWebBridge sends a code to the same path with GET, so only the verb tells the two apart.
 * Login, refresh and exchange all deserialize into LoginResponse with no Result wrapper.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;

namespace AppClient
{
    public class AuthClient : IAuthClient
    {
        #region Fields

        private ApiClient _client;

        #endregion

        #region Constructors

        public AuthClient(ApiClient client) => _client = client;

        #endregion

        #region Public Methods

        /// <summary>
        /// Register is the only call here whose reply is wrapped in Result, carrying a UserDto.
        /// Register, Login and Refresh accept no cancellation token.
        /// </summary>
        public async Task<Result<UserDto>> Register(RegisterRequest request) =>
            await _client.Request<Dictionary<string, object>, Result<UserDto>>(
                    MethodEnum.Post, "api/auth/register",
                    body: request);

        public async Task<LoginResponse> Login(LoginRequest request) =>
                await _client.Request<Dictionary<string, object>, LoginResponse>(
                                MethodEnum.Post, "api/auth/login",
                                body: request);

        public async Task<LoginResponse> Refresh(RefreshTokenRequest request) =>
                await _client.Request<Dictionary<string, object>, LoginResponse>(
                                MethodEnum.Post, "api/auth/refresh",
                                body: request);

        public async Task<WebBridgeCodeResponse> CreateWebBridge(CancellationToken cancellationToken = default) =>
                await _client.Request<Dictionary<string, object>, WebBridgeCodeResponse>(
                                MethodEnum.Post, "api/auth/web-bridge",
                                cancellationToken: cancellationToken);

        public async Task<LoginResponse> ExchangeWebBridge(string code, CancellationToken cancellationToken = default)
        {
            // The code is stored under "code" in a dictionary typed to allow null, and no null or
            // empty check is made here. The ! below only quiets the nullability mismatch with
            // Request's parameter.
            var queryParams = new Dictionary<string, object?> { ["code"] = code };
            return await _client.Request<Dictionary<string, object>, LoginResponse>(
                                MethodEnum.Get, "api/auth/web-bridge",
                                queryParams: queryParams!,
                                cancellationToken: cancellationToken);
        }

        #endregion
    }
}
