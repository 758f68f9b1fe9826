/*
 * Defines role name strings and two lists over them. All omits Deleted, and AssignableByAdmin also
 * omits SuperAdmin, so the admin-assignable list never offers SuperAdmin or Deleted.
 */
namespace ZaltaRo.Contracts.Authorization
{
    public static class RoleNames
    {
        public const string User = "User";
        public const string Manager = "Manager";
        public const string Director = "Director";
        public const string Admin = "Admin";
        public const string SuperAdmin = "SuperAdmin";
        public const string Deleted = "Deleted";

        public static readonly IReadOnlyList<string> All =
        [
            User,
            Manager,
            Director,
            Admin,
            SuperAdmin
        ];

        public static readonly IReadOnlyList<string> AssignableByAdmin =
        [
            User,
            Manager,
            Director,
            Admin
        ];
    }
}
