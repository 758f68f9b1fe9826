/*
 * API key calls that return bare DTOs instead of Result; Delete yields an untyped object.
 */
using ZaltaRo.Contracts.Dtos;

namespace AppClient;

public interface IUserKeysClient
{
    Task<IReadOnlyList<UserApiKeyDto>> GetList(CancellationToken cancellationToken = default);
    Task<UserApiKeyDto> GetById(int id, CancellationToken cancellationToken = default);
    /// <summary>
    /// Create returns a dedicated result DTO rather than the plain key DTO.
    /// </summary>
    Task<CreateUserApiKeyResultDto> Create(CreateUserApiKeyRequest request, CancellationToken cancellationToken = default);
    Task<object?> Delete(int id, CancellationToken cancellationToken = default);
}
