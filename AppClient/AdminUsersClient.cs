/*
 * Wraps the admin user-management endpoints: a paged list, a text search, and per-user role,
 * profile, password and delete operations. Reads go out as GET with query values, and changes go
 * out as PUT or DELETE with the user id in the path. Every call is passed straight to the shared
 * ApiClient.
 */
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Dtos;

namespace AppClient
{
    public class AdminUsersClient : IAdminUsersClient
    {
        #region Fields

        private readonly ApiClient _client;

        #endregion

        #region Constructors

        public AdminUsersClient(ApiClient client) => _client = client;

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the other methods here, the reply type is PagedResult rather than Result. Both
        /// paging values are always sent, 1 and 20 unless the caller gives others.
        /// </summary>
        public async Task<PagedResult<AdminUserListItemDto>> GetUsers(int pageNumber = 1, int pageSize = 20, CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, object>
            {
                ["pageNumber"] = pageNumber,
                ["pageSize"] = pageSize
            };

            return await _client.Request<Dictionary<string, object>, PagedResult<AdminUserListItemDto>>(
                MethodEnum.Get,
                "api/admin/users",
                queryParams: queryParams,
                cancellationToken: cancellationToken);
        }

        public async Task<Result<IReadOnlyList<UserSearchResultDto>>> SearchUsers(
            string query, int limit = 20, CancellationToken cancellationToken = default)
        {
            // The search text goes out under the key "q" beside "limit". The query is placed in
            // the dictionary as given, with no trimming or empty check in this method.
            var queryParams = new Dictionary<string, object>
            {
                ["q"] = query,
                ["limit"] = limit,
            };

            return await _client.Request<Dictionary<string, object>, Result<IReadOnlyList<UserSearchResultDto>>>(
                MethodEnum.Get, "api/admin/users/search",
                queryParams: queryParams,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Role changes have their own "/role" sub-path, so AssignRole(5, r) PUTs r to
        /// "api/admin/users/5/role", apart from UpdateUser's "api/admin/users/5".
        /// </summary>
        public async Task<Result<bool>> AssignRole(
            int userId, AssignUserRoleRequest request, CancellationToken cancellationToken = default)
        {
            return await _client
                .Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Put, $"api/admin/users/{userId}/role",
                    body: request,
                    cancellationToken: cancellationToken);
        }

        public Task<Result<bool>> UpdateUser(int userId, AdminUpdateUserRequest request, CancellationToken cancellationToken = default)
            => _client.Request<Dictionary<string, object>, Result<bool>>(
                MethodEnum.Put, $"api/admin/users/{userId}",
                body: request, cancellationToken: cancellationToken);

        /// <summary>
        /// The password request goes to its own "/password" sub-path instead of travelling inside
        /// the general user update.
        /// </summary>
        public Task<Result<bool>> SetPassword(int userId, AdminSetUserPasswordRequest request, CancellationToken cancellationToken = default)
            => _client.Request<Dictionary<string, object>, Result<bool>>(
                MethodEnum.Put, $"api/admin/users/{userId}/password",
                body: request, cancellationToken: cancellationToken);

        /// <summary>
        /// DELETE with no body; the only reply is a Result&lt;bool&gt;.
        /// </summary>
        public Task<Result<bool>> DeleteUser(int userId, CancellationToken cancellationToken = default)
            => _client.Request<Dictionary<string, object>, Result<bool>>(
                MethodEnum.Delete, $"api/admin/users/{userId}",
                cancellationToken: cancellationToken);

        #endregion
    }
}
