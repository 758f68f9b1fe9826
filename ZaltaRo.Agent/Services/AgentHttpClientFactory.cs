/*
 * Creates HttpClient instances that carry the stored access token in the Authorization header. The
 * token is refreshed first when its expiry falls within one minute of now or is already past.
 * Refreshes run under a single lock: one caller posts the app instance id and refresh token to the
 * API base URL, saves the returned tokens, and returns the new access token. Any refresh failure
 * hands back the existing token instead.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using ph;
using Microsoft.Extensions.Logging;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;

namespace ZaltaRo.Agent.Services;

public class AgentHttpClientFactory : ICustomHttpClientFactory
{
    private readonly ISecureTokenStorage _tokenStorage;
    private readonly IApiUrlProvider _apiUrlProvider;
    private readonly ILogger<AgentHttpClientFactory> _logger;

    /// <summary>
    /// Serializes refreshes so concurrent callers do not each post the same refresh token.
    /// </summary>
    private readonly SemaphoreSlim _refreshLock = new(1, 1);
    /// <summary>
    /// Tokens expiring within this margin are refreshed early. For example, at 11:59:45 an expiry
    /// of 12:00:30 is not later than 12:00:45, so a refresh is attempted.
    /// </summary>
    private static readonly TimeSpan RefreshSkew = TimeSpan.FromMinutes(1);
    private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    public AgentHttpClientFactory(ISecureTokenStorage storage, IApiUrlProvider apiUrlProvider, ILogger<AgentHttpClientFactory> logger)
    {
        _tokenStorage = storage;
        _apiUrlProvider = apiUrlProvider;
        _logger = logger;
    }

    public async Task<HttpClient> CreateClientAsync()
    {
        var token = await GetValidAccessTokenAsync().ConfigureAwait(false);
        // A new client is built per call, so its header reflects the token as it stands at that
        // moment.
        var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        if (!string.IsNullOrEmpty(token))
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tm.cz(), token);
        return client;
    }

    public async Task<string?> GetValidAccessTokenAsync(CancellationToken cancellationToken = default)
    {
        var accessToken = await _tokenStorage.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
        if (string.IsNullOrEmpty(accessToken))
            return null;

        var expiry = await _tokenStorage.GetAccessTokenExpiryAsync(cancellationToken).ConfigureAwait(false);
        // A missing expiry is treated as never expiring, so no refresh is attempted on this
        // unlocked path.
        if (!expiry.HasValue || expiry.Value > DateTime.UtcNow.Add(RefreshSkew))
            return accessToken;

        await _refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Re-reading after acquiring the lock lets a waiting caller pick up a token another
            // caller just refreshed. Here a missing expiry does not return early and falls through
            // to a refresh.
            accessToken = await _tokenStorage.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrEmpty(accessToken))
                return null;
            expiry = await _tokenStorage.GetAccessTokenExpiryAsync(cancellationToken).ConfigureAwait(false);
            if (expiry.HasValue && expiry.Value > DateTime.UtcNow.Add(RefreshSkew))
                return accessToken;

            var refreshToken = await _tokenStorage.GetRefreshTokenAsync(cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrEmpty(refreshToken))
            {
                _logger.LogWarning(tm.DA());
                // Without a refresh token, the current and possibly expired token is returned
                // rather than null.
                return accessToken;
            }

            var appInstanceId = await _tokenStorage.GetOrCreateAppInstanceIdAsync(cancellationToken).ConfigureAwait(false);
            var refreshedToken = await RefreshTokensAsync(appInstanceId, refreshToken, cancellationToken).ConfigureAwait(false);
            if (refreshedToken != null)
                return refreshedToken;
            return accessToken;
        }
        finally
        {
            // Releasing in finally keeps the lock from staying held after an exception or
            // cancellation.
            _refreshLock.Release();
        }
    }

    private async Task<string?> RefreshTokensAsync(Guid appInstanceId, string refreshToken, CancellationToken cancellationToken)
    {
        string baseUrl;
        try
        {
            // Trimming the trailing slash avoids a doubled slash when the path is appended. A
            // failure reading the URL counts as a failed refresh.
            baseUrl = _apiUrlProvider.BaseUrl.TrimEnd('/');
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, tm.Dc());
            return null;
        }

        try
        {
            // A separate short-lived client without an Authorization header, with a 15-second
            // timeout.
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
            using var response = await client.PostAsJsonAsync(baseUrl + tm.Da(), new AgentRefreshRequest { AppInstanceId = appInstanceId, RefreshToken = refreshToken }, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning(tm.DB(), (int)response.StatusCode);
                return null;
            }

            var login = await response.Content.ReadFromJsonAsync<LoginResponse>(JsonOptions, cancellationToken).ConfigureAwait(false);
            // A null body or empty token counts as failure, and storage is left unchanged.
            if (login?.Token is not { Length: > 0 })
            {
                _logger.LogWarning(tm.Db());
                return null;
            }

            await _tokenStorage.SaveTokensAsync(login.Token, login.RefreshToken, login.Expiry, cancellationToken).ConfigureAwait(false);
            _logger.LogInformation(tm.DC());
            return login.Token;
        }
        catch (Exception ex)
        {
            // Any exception, including timeouts and cancellation, yields null, so the caller falls
            // back to the existing token.
            _logger.LogWarning(ex, tm.Dc());
            return null;
        }
    }
}
