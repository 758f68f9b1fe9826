/*
 * Client for the signed-in user's own profile: one GET to api/user/me through the shared
 * ApiClient, returning UserDto without a Result wrapper.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;

namespace AppClient;

public class UsersClient : IUsersClient
{
    private ApiClient _client;

    public UsersClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<UserDto> GetCurrentUser(CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, UserDto>(
            MethodEnum.Get,
            "api/user/me",
            cancellationToken: cancellationToken);
    }
}
