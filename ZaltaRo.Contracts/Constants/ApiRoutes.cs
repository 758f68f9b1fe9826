/*
 * Builds every HTTP route prefix as a constant string interpolated from Base, so the whole set
 * moves together if Base changes. Routes carry no leading slash. Groups cover user areas, admin
 * areas under api/admin and external partner routes under api/external.
 */
namespace ZaltaRo.Contracts.Constants;

public static class ApiRoutes
{
    /// <summary>
    /// Constant interpolated strings need every part to be const, so Base and the nested prefixes
    /// must stay const.
    /// </summary>
    public const string Base = "api";

    public const string Auth = $"{Base}/auth";
    /// <summary>
    /// User also prefixes UserApiKey, which resolves to api/user/api-keys.
    /// </summary>
    public const string User = $"{Base}/user";

    public const string LecaloCategory = $"{Base}/lecalo-category";
    public const string LecaloBrand = $"{Base}/lecalo-brand";
    public const string LecaloModel = $"{Base}/lecalo-model";
    public const string LecaloMembrane = $"{Base}/lecalo-membrane";
    public const string LecaloMaterial = $"{Base}/lecalo-material";

    public const string DefectReasons = $"{Base}/defect-reasons";

    public const string Agent = $"{Base}/agent";

    public const string Print = $"{Base}/print";

    public const string Analytics = $"{Base}/analytics";

    // UserApiKeys (public API)
    public const string UserApiKey = $"{User}/api-keys";

    // Admin (SuperAdmin-only admin endpoints)
    public const string AdminUsers = $"{Base}/admin/users";
    /// <summary>
    /// Resolves to api/admin/companies; the next constant, Org, is api/org and sits outside the
    /// admin prefix.
    /// </summary>
    public const string AdminCompanies = $"{Base}/admin/companies";
    public const string Org = $"{Base}/org";
    public const string AdminFilmProducts = $"{Base}/admin/film-products";

    // Admin — справочники контента и причины брака
    public const string AdminLecaloMaterials = $"{Base}/admin/lecalo-materials";
    public const string AdminDefectReasons = $"{Base}/admin/defect-reasons";
    public const string AdminLecaloCategories = $"{Base}/admin/lecalo-categories";
    public const string AdminLecaloBrands = $"{Base}/admin/lecalo-brands";
    public const string AdminLecaloModels = $"{Base}/admin/lecalo-models";
    public const string AdminLecaloMembranes = $"{Base}/admin/lecalo-membranes";

    public const string Finance = $"{Base}/finance";

    // Client errors endpoints
    public const string ClientErrors = $"{Base}/client-errors";
    public const string AdminClientErrors = $"{Base}/admin/client-errors";

    // Support endpoints
    public const string Support = $"{Base}/support";
    public const string AdminSupport = $"{Base}/admin/support";

    // Supported devices (cutting-machine catalog)
    public const string SupportedDevices = $"{Base}/supported-devices";
    /// <summary>
    /// Manufacturers and devices have separate admin prefixes, while the public SupportedDevices
    /// route is a single one.
    /// </summary>
    public const string AdminSupportedDeviceManufacturers = $"{Base}/admin/supported-device-manufacturers";
    public const string AdminSupportedDevices = $"{Base}/admin/supported-devices";

    // Admin: maintenance related to file storage
    public const string AdminFiles = $"{Base}/admin/files";

    // External API endpoints
    public const string ExternalBase = $"{Base}/external";
    /// <summary>
    /// Nests on ExternalBase, so this resolves to api/external/lecalo-category, mirroring the
    /// internal LecaloCategory path under an extra segment.
    /// </summary>
    public const string ExternalLecaloCategory = $"{ExternalBase}/lecalo-category";
    public const string ExternalLecaloBrand = $"{ExternalBase}/lecalo-brand";
    public const string ExternalLecaloModel = $"{ExternalBase}/lecalo-model";
    public const string ExternalLecaloMembrane = $"{ExternalBase}/lecalo-membrane";
    public const string ExternalLecaloMaterial = $"{ExternalBase}/lecalo-material";
    public const string ExternalAgent = $"{ExternalBase}/agent";
    /// <summary>
    /// Resolves to api/external/print, the external counterpart of Print.
    /// </summary>
    public const string ExternalPrint = $"{ExternalBase}/print";
}
