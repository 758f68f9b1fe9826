namespace ZaltaRo.Contracts.Authorization;

/// <summary>
/// Коды прав для централизованной модели доступа.
/// В токене передаётся claim <see cref="ClaimType"/> на каждое разрешение.
/// </summary>
public static class AppPermissions
{
    /// <summary>
    /// The token holds one claim of this type for each granted code.
    /// </summary>
    public const string ClaimType = "permission";

    /// <summary>
    /// Общие операции каталога: список материалов и масок, подготовка к печати.
    /// </summary>
    public const string CatalogRead = "catalog.read";

    /// <summary>Отправка задания на печать через агента и чтение статуса своих заданий.</summary>
    public const string PrintUse = "print.use";

    /// <summary>Страница «Мои агенты».</summary>
    public const string AgentsView = "agents.view";

    /// <summary>Страница аналитики.</summary>
    public const string AnalyticsView = "analytics.view";

    /// <summary>Список пользователей в админке.</summary>
    public const string AdminUsersList = "admin.users.list";

    /// <summary>Назначить роль и компанию пользователю в админке.</summary>
    public const string AdminUsersAssignRole = "admin.users.assignrole";

    /// <summary>Управление пользователями в админке.</summary>
    public const string AdminUsersManage = "admin.users.manage";

    /// <summary>Просмотр клиентских ошибок в админке.</summary>
    public const string AdminClientErrorsView = "admin.clienterrors.view";

    /// <summary>
    /// Codes without a summary are still checked only by their string value; renaming one breaks
    /// tokens already issued.
    /// </summary>
    public const string AdminSupportManage = "admin.support.manage";

    public const string SupportUse = "support.use";

    public const string OrgCompaniesManage = "org.companies.manage";

    public const string OrgLocationsManage = "org.locations.manage";

    public const string OrgManagersAssign = "org.managers.assign";

    public const string OrgUsersInvite = "org.users.invite";

    public const string CatalogManage = "catalog.manage";

    public const string AnalyticsViewAll = "analytics.viewall";

    public const string PointsManage = "points.manage";

    /// <summary>Создание/редактирование и удаление товаров и услуг в каталоге поставщика.</summary>
    public const string FinanceProductsManage = "finance.products.manage";

    public const string FinanceProductsCompany = "finance.products.company";

    public const string FinancePricesCompany = "finance.prices.company";

    public const string FinancePricesLocation = "finance.prices.location";

    public const string FinanceSalesConfirm = "finance.sales.confirm";

    public const string FinanceRevenueView = "finance.revenue.view";

    /// <summary>Все коды прав.</summary>
    public static readonly IReadOnlyList<string> All =
    [
        CatalogRead,
        PrintUse,
        AgentsView,
        AnalyticsView,
        AdminUsersList,
        AdminUsersAssignRole,
        AdminUsersManage,
        AdminClientErrorsView,
        AdminSupportManage,
        SupportUse,
        OrgCompaniesManage,
        OrgLocationsManage,
        OrgManagersAssign,
        OrgUsersInvite,
        CatalogManage,
        AnalyticsViewAll,
        PointsManage,
        FinanceProductsManage,
        FinanceProductsCompany,
        FinancePricesCompany,
        FinancePricesLocation,
        FinanceSalesConfirm,
        FinanceRevenueView
    ];
}
