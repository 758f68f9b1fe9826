/*
 * Fetches the current user as a bare UserDto, without a Result wrapper.
 */
using ZaltaRo.Contracts.Dtos;

namespace AppClient;

public interface IUsersClient
{
    Task<UserDto> GetCurrentUser(CancellationToken cancellationToken = default);
}
