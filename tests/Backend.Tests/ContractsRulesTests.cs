/*
 * Unit tests that fix the observable rules of the shared contracts library by calling its static
 * helpers and extension methods directly, with no server or I/O. Each test compares results with
 * hard-coded expectations, so changing a role table, size table, validation message or label in
 * the library means updating the matching assertion here.
 */
using System.Text.Json.Serialization;
using ZaltaRo.Contracts.Authorization;
using ZaltaRo.Contracts.Constants;
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.HTTP.Extensions;
using ZaltaRo.Contracts.Validation;

namespace Backend.Tests;

public class ContractsRulesTests
{
    [Fact]
    public void RolePermissionMatrix_RolesInheritUpwardAndUnknownRolesGetNothing()
    {
        // User can read the catalog but not view analytics, while Director can, so a higher role
        // gains permissions a lower one lacks.
        Assert.True(RolePermissionMatrix.RoleHasPermission(RoleNames.User, AppPermissions.CatalogRead));
        Assert.False(RolePermissionMatrix.RoleHasPermission(RoleNames.User, AppPermissions.AnalyticsView));
        Assert.True(RolePermissionMatrix.RoleHasPermission(RoleNames.Director, AppPermissions.AnalyticsView));
        // A lowercase role string and a raw permission string must resolve just as the constants
        // do.
        Assert.True(RolePermissionMatrix.RoleHasPermission("superadmin", "catalog.manage"));
        // Both the Deleted role and an unlisted name yield an empty set rather than throwing.
        Assert.Empty(RolePermissionMatrix.GetPermissionsForRole(RoleNames.Deleted));
        Assert.Empty(RolePermissionMatrix.GetPermissionsForRole("Nobody"));

        // The union being the same size as Manager's own set shows that Manager already holds
        // every User permission.
        var union = RolePermissionMatrix.GetPermissionsForRoles([RoleNames.User, RoleNames.Manager]);
        Assert.Equal(RolePermissionMatrix.GetPermissionsForRole(RoleNames.Manager).Count, union.Count);

        Assert.Equal(4, RolePermissionMatrix.GetRoleRank(RoleNames.SuperAdmin));
        // An unlisted name ranks -1, below every listed role.
        Assert.Equal(-1, RolePermissionMatrix.GetRoleRank("admin"));
    }

    [Fact]
    public void CutTypeSheetSizes_MapsEachSizeAndAddsTheMarginInMillimetres()
    {
        // AUTO must resolve to the same sheet as S.
        Assert.Equal(CutTypeSheetSizes.GetMoUnits(CutTypeId.S), CutTypeSheetSizes.GetMoUnits(CutTypeId.AUTO));
        Assert.Equal((8000, 11200), CutTypeSheetSizes.GetMoUnits(CutTypeId.M));
        Assert.Equal((200, 300), CutTypeSheetSizes.ToMillimeters(CutTypeId.M));
        Assert.Equal(CutTypeSheetSizes.MaxMillimeters, CutTypeSheetSizes.ToMillimeters(CutTypeId.XL));
        // An enum value outside the defined members falls back to the largest sheet.
        Assert.Equal(CutTypeSheetSizes.MaxMoUnits, CutTypeSheetSizes.GetMoUnits((CutTypeId)42));
    }

    [Fact]
    public void MembraneCatalogOrder_SortsByVariantThenPatternSizeThenNameThenId()
    {
        var items = new[]
        {
            new LecaloMembraneDto { Id = 5, Name = "b", Variant = null, PatternSize = MembranePatternSize.Enlarged },
            new LecaloMembraneDto { Id = 4, Name = "a", Variant = MembraneVariant.Cutout, PatternSize = MembranePatternSize.Standard },
            new LecaloMembraneDto { Id = 3, Name = "B", Variant = MembraneVariant.Cutout, PatternSize = MembranePatternSize.Enlarged },
            new LecaloMembraneDto { Id = 2, Name = "a", Variant = MembraneVariant.Cutout, PatternSize = MembranePatternSize.Enlarged },
            new LecaloMembraneDto { Id = 1, Name = "z", Variant = MembraneVariant.NoCutout, PatternSize = null },
            new LecaloMembraneDto { Id = 0, Name = "A", Variant = MembraneVariant.Cutout, PatternSize = MembranePatternSize.Enlarged },
        };

        var ordered = MembraneCatalogOrder.Order(items, m => m.Variant, m => m.PatternSize, m => m.Name, m => m.Id);

        // Expected order: Id 1 (NoCutout) first, then the Cutout/Enlarged items named A, a, B (Ids
        // 0, 2, 3), then Cutout/Standard (Id 4), and the null variant (Id 5) last. Ordinal
        // code-point order would place B before a, so names are not compared that way.
        Assert.Equal([1, 0, 2, 3, 4, 5], ordered.Select(m => m.Id));
    }

    /// <summary>
    /// A null password must fail with a message containing 6. Each later case lacks exactly one of
    /// digit, lowercase or uppercase, and "Abcde1" meets every rule, so it gives no error.
    /// </summary>
    [Theory]
    [InlineData(null, "6")]
    [InlineData("Abcdef", "цифра")]
    [InlineData("ABCDE1", "строчная")]
    [InlineData("abcde1", "заглавная")]
    [InlineData("Abcde1", null)]
    public void PasswordRequirements_ReportsTheFirstBrokenRule(string? password, string? expectedFragment)
    {
        var error = PasswordRequirements.GetValidationError(password);
        // A null expected fragment marks the case where the password is valid.
        if (expectedFragment == null) Assert.Null(error);
        else Assert.Contains(expectedFragment, error);
    }

    [Fact]
    public void PhoneNumberFormat_NeedsElevenDigitsAndKeepsTheTrimmedInput()
    {
        // Outer whitespace is removed but the inner punctuation and spacing are returned
        // unchanged; the input has eleven digits.
        Assert.Equal("+7 (912) 345-67-89", PhoneNumberFormat.NormalizeOrNull("  +7 (912) 345-67-89 "));
        // With one digit dropped, ten digits are rejected.
        Assert.Null(PhoneNumberFormat.NormalizeOrNull("+7 (912) 345-67-8"));
        Assert.Null(PhoneNumberFormat.NormalizeOrNull(" "));
    }

    [Fact]
    public void PrintAnalyticsLabels_FoldsNoMaterialAliasesAndBuildsDisplayNames()
    {
        Assert.Equal("Матовая", PrintAnalyticsLabels.NormalizeMaterialName(1, "  Матовая "));
        // A lone dash is treated as no material.
        Assert.Null(PrintAnalyticsLabels.NormalizeMaterialName(1, " - "));
        // With a null id, a name is still discarded.
        Assert.Null(PrintAnalyticsLabels.NormalizeMaterialName(null, "Матовая"));
        Assert.Equal(PrintAnalyticsLabels.NoMaterial, PrintAnalyticsLabels.MaterialDisplayName(2, "НЕ ВЫБРАНО"));
        Assert.Equal(PrintAnalyticsLabels.NoMaterial, PrintAnalyticsLabels.MaterialDisplayName(null, "Матовая"));
        Assert.Equal("Ivanov", PrintAnalyticsLabels.UserDisplayName(null, " Ivanov", "x@y"));
        // A blank first value is skipped, and the chosen value is returned trimmed.
        Assert.Equal("x@y", PrintAnalyticsLabels.UserDisplayName(" ", null, " x@y "));
        // When every value is missing, the result is a dash.
        Assert.Equal("—", PrintAnalyticsLabels.UserDisplayName(null, null, null));
        Assert.Equal("Агент", PrintAnalyticsLabels.SourceDisplayName(PrintEventSource.Agent));
    }

    [Fact]
    public void CutterProtocolLabels_KnowsTheCatalogIdsCaseInsensitively()
    {
        // Mixed casing of a catalog id is still accepted, while a blank string is not.
        Assert.True(CutterProtocolLabels.IsValid("AlviNia"));
        Assert.False(CutterProtocolLabels.IsValid(" "));
        Assert.Equal("AlviNia", CutterProtocolLabels.GetDisplayName(CutterIds.AlviNia));
        // An unknown id is echoed back as its own display name.
        Assert.Equal("other", CutterProtocolLabels.GetDisplayName("other"));
        Assert.Equal(4, CutterProtocolLabels.AllProtocolIds.Count);
    }

    [Fact]
    public void CutJobPayloads_PreferBase64AndAnEmptyJobGivesNothing()
    {
        // Both payload forms carry different content, so the assertions reveal which field each
        // getter reads.
        var job = new CutJobDto { WirePayloadText = "text", WirePayloadBase64 = Convert.ToBase64String("IN;PU0,0;"u8.ToArray()) };
        Assert.Equal("IN;PU0,0;"u8.ToArray(), job.GetPayloadBytes());
        Assert.Equal("text", job.GetPayloadText());
        // A job with no payload yields an empty byte array, not null.
        Assert.Empty(new CutJobDto().GetPayloadBytes());
        Assert.Null(new CutJobDto().GetPayloadText());
    }

    private class Query
    {
        /// <summary>
        /// The query key comes from the JSON attribute, so Search is written as q.
        /// </summary>
        [JsonPropertyName("q")] public string? Search { get; set; }
        public int[] Ids { get; set; } = [];
        /// <summary>
        /// Left null in the test, so it must produce no pair at all.
        /// </summary>
        public string? Skipped { get; set; }
    }

    [Fact]
    public void QueryStringExtensions_ExpandsDictionariesObjectsAndLists()
    {
        var dict = new Dictionary<string, object?> { ["a"] = "x y", ["none"] = null, ["n"] = 3 };
        // The null entry is dropped, the space is escaped as %20, and the number is written as
        // plain text.
        Assert.Equal("a=x%20y&n=3", dict.ToQueryString());

        var query = new Query { Search = "a&b", Ids = [1, 2] };
        // The array repeats its key once per element, and the ampersand inside the value is
        // escaped as %26.
        Assert.Equal("q=a%26b&Ids=1&Ids=2", query.ToQueryString());

        // A null object yields an empty string rather than throwing.
        Assert.Equal(string.Empty, ((Query?)null).ToQueryString());
    }
}
