/*
 * Covers admin user management: a paged user list, a text search capped by a result limit, and
 * per-user role assignment, profile update, password setting and deletion, all addressed by
 * integer user id.
 */
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace AppClient
{
    public interface IAdminUsersClient
    {
        Task<PagedResult<AdminUserListItemDto>> GetUsers(
            int pageNumber = 1,
            int pageSize = 20,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike GetUsers, search is not paged; limit bounds the number of matches and defaults to
        /// 20.
        /// </summary>
        Task<Result<IReadOnlyList<UserSearchResultDto>>> SearchUsers(
            string query,
            int limit = 20,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> AssignRole(
            int userId,
            AssignUserRoleRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> UpdateUser(
            int userId,
            AdminUpdateUserRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> SetPassword(
            int userId,
            AdminSetUserPasswordRequest request,
            CancellationToken cancellationToken = default);

        Task<Result<bool>> DeleteUser(
            int userId,
            CancellationToken cancellationToken = default);
    }
}
