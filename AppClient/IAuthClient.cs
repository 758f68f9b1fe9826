/*
 * Handles account registration, login and token refresh, plus a two-step web bridge:
 * CreateWebBridge returns a code response, and ExchangeWebBridge takes a code string and returns a
 * login response.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;

namespace AppClient
{
    public interface IAuthClient
    {
        Task<Result<UserDto>> Register(RegisterRequest request);

        Task<LoginResponse> Login(LoginRequest request);
        Task<LoginResponse> Refresh(RefreshTokenRequest request);
        Task<WebBridgeCodeResponse> CreateWebBridge(CancellationToken cancellationToken = default);
        Task<LoginResponse> ExchangeWebBridge(string code, CancellationToken cancellationToken = default);

    }
}
