/*
 * Client for the current user's API keys under api/user/api-keys: list them, fetch one by id,
 * create one and delete one. Each method awaits ApiClient.Request and returns the deserialized
 * value itself, with no Result wrapper as in the admin client.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.HTTP.Base;

namespace AppClient;

public class UserKeysClient : IUserKeysClient
{
    private ApiClient _client;

    public UserKeysClient(ApiClient client)
    {
        _client = client;
    }

    public async Task<IReadOnlyList<UserApiKeyDto>> GetList(CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, IReadOnlyList<UserApiKeyDto>>(
            MethodEnum.Get,
            "api/user/api-keys",
            cancellationToken: cancellationToken);
    }

    public async Task<UserApiKeyDto> GetById(int id, CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, UserApiKeyDto>(
            MethodEnum.Get,
            $"api/user/api-keys/{id}",
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Create answers with CreateUserApiKeyResultDto, a type separate from the UserApiKeyDto that
    /// GetList and GetById return.
    /// </summary>
    public async Task<CreateUserApiKeyResultDto> Create(CreateUserApiKeyRequest request, CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, CreateUserApiKeyResultDto>(
            MethodEnum.Post,
            "api/user/api-keys",
            body: request,
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// The response is typed as object, so callers get no structured result from a delete.
    /// </summary>
    public async Task<object> Delete(int id, CancellationToken cancellationToken = default)
    {
        return await _client.Request<Dictionary<string, object>, object>(
            MethodEnum.Delete,
            $"api/user/api-keys/{id}",
            cancellationToken: cancellationToken);
    }
}
