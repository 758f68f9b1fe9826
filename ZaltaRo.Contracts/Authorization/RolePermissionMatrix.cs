/*
 * Maps each role name to a set of permission strings, built cumulatively so that each higher role
 * includes every permission of the role below it. Role and permission lookups ignore case. An
 * unknown or Deleted role yields an empty set, so RoleHasPermission returns false for it.
 * GetPermissionsForRoles unions several roles, while GetRoleRank orders roles numerically for
 * comparisons.
 */
namespace ZaltaRo.Contracts.Authorization
{
    public static class RolePermissionMatrix
    {
        private static readonly string[] UserPermissions =
        [
            "catalog.read",
            "print.use",
            "agents.view",
            "finance.sales.confirm",
            "support.use"
        ];

        private static readonly string[] ManagerPermissions =
        [
            .. UserPermissions,
            "analytics.view",
            "finance.products.company",
            "finance.prices.location",
            "finance.revenue.view"
        ];

        /// <summary>
        /// finance.products.company is already inherited from ManagerPermissions; the duplicate
        /// disappears when ToSet builds the set.
        /// </summary>
        private static readonly string[] DirectorPermissions =
        [
            .. ManagerPermissions,
            "org.locations.manage",
            "org.managers.assign",
            "org.users.invite",
            "finance.products.company",
            "finance.prices.company"
        ];

        private static readonly string[] AdminPermissions =
        [
            .. DirectorPermissions,
            "org.companies.manage",
            "admin.users.list",
            "admin.users.assignrole",
            "admin.users.manage",
            "finance.products.manage",
            "catalog.manage",
            "admin.clienterrors.view",
            "admin.support.manage"
        ];

        private static readonly IReadOnlySet<string> Empty =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keys compare case-insensitively, so "admin" finds the Admin entry. SuperAdmin maps to
        /// the same permissions as Admin, and Deleted maps to the shared empty set.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, IReadOnlySet<string>> Matrix =
            new Dictionary<string, IReadOnlySet<string>>(StringComparer.OrdinalIgnoreCase)
            {
                [RoleNames.User] = ToSet(UserPermissions),
                [RoleNames.Manager] = ToSet(ManagerPermissions),
                [RoleNames.Director] = ToSet(DirectorPermissions),
                [RoleNames.Admin] = ToSet(AdminPermissions),
                [RoleNames.SuperAdmin] = ToSet(AdminPermissions),
                [RoleNames.Deleted] = Empty
            };

        public static IReadOnlySet<string> GetPermissionsForRole(string role)
        {
            return Matrix.TryGetValue(role, out var permissions) ? permissions : Empty;
        }

        /// <summary>
        /// Builds a fresh case-insensitive union on each call. Duplicate permissions across roles
        /// collapse, and an empty role sequence gives an empty set; for example, Manager plus User
        /// yields just the Manager set.
        /// </summary>
        public static IReadOnlySet<string> GetPermissionsForRoles(IEnumerable<string> roles)
        {
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var role in roles)
            {
                foreach (var permission in GetPermissionsForRole(role))
                {
                    result.Add(permission);
                }
            }

            return result;
        }

        public static bool RoleHasPermission(string role, string permission)
        {
            return GetPermissionsForRole(role).Contains(permission);
        }

        /// <summary>
        /// Higher rank = more power.
        /// </summary>
        public static int GetRoleRank(string role)
        {
            // Matches with exact, case-sensitive string comparison, unlike the matrix lookup, so
            // "admin" ranks -1 here while still getting Admin permissions. Deleted and unknown
            // roles share -1, below User at 0.
            return role switch
            {
                RoleNames.User => 0,
                RoleNames.Manager => 1,
                RoleNames.Director => 2,
                RoleNames.Admin => 3,
                RoleNames.SuperAdmin => 4,
                RoleNames.Deleted => -1,
                _ => -1
            };
        }

        private static HashSet<string> ToSet(string[] permissions)
        {
            return new HashSet<string>(permissions, StringComparer.OrdinalIgnoreCase);
        }
    }
}
